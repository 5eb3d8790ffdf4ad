/*
 * Serializable shape of one exercise reply, where a single Data object carries everything a game
 * platform needs: images, video, questions, answers, selectable items and animated characters,
 * each with their resources and Vector3 positions. Nullable ints stand for numbers the reply may
 * leave out, and TuDongAm holds a separate per-word reply.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>One exercise (exerciseinfo): its data by platform code.</summary>
[System.Serializable]
public class DataGame
{
    public Data data;
}

[System.Serializable]
public class Data
{
    public string platform_code;
    public string image;
    public string video;
    public List<Question> questions;
    public List<Answer> answers;
    public List<AdditionalItems> selections;
    public List<Character> characters;
}

[System.Serializable]
public class Question
{
    public int id;
    public string image;
    public string voice;
    public Vector3 localPos;
}

[System.Serializable]
public class Answer
{
    /// <summary>
    /// These are nullable so that a missing id or index reads as null rather than 0, which would be
    /// a real index.
    /// </summary>
    public int? id;
    public int? index;
    public List<Node> resource;
}

[System.Serializable]
public class Node
{
    public string file_path;
    public string voice_path;
    public string text;
    public bool value;
    public int map_action;
    /// <summary>
    /// This is null when no timeout is given, which keeps it apart from an explicit 0.
    /// </summary>
    public int? timeout;
    public List<Vector3> localPos;
}

[System.Serializable]
public class AdditionalItems
{
    public int id;
    public int? index;
    public List<MappingInfo> resource;
}

[System.Serializable]
public class MappingInfo
{
    public string image;
    public Vector3 localPos;
}

[System.Serializable]
public class Character
{
    public int id;
    public int? index;
    public string code;
    public List<Vector3> localPos;
    public List<AnimDescription> resource;
}

[System.Serializable]
public class AnimDescription
{
    public string status;
    public string action;
    public float scale;
    public int map_action;
    public float alpha;
    public List<Vector3> targetPos;
}

/// <summary>wordsInfo's reply: per word, whether it has sound-alikes.</summary>
[System.Serializable]
public class TuDongAm
{
    public Dictionary<string, TrueFalse> tuDongAmIspeak;
}

[System.Serializable]
public class TrueFalse
{
    public List<string> right;
    public List<string> approximate;
}
