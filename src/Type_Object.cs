/*
 * Serializable data holders for two game types: backgrounds, video paths, audio, sprites, and
 * per-character names, positions, states, actions, scales and targets. Unity's serializer skips
 * nested collections such as List<List<T>> and List<T[]>. Those fields therefore never show in the
 * Inspector and hold only what code assigns at runtime. The flat fields and arrays are serialized
 * normally.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class Game2New
{
    public Texture2D BG;
    public string pathVideo;
    /// <summary>
    /// Each element is a sprite array, so this field is among those Unity does not serialize.
    /// </summary>
    public List<Sprite[]> item = new List<Sprite[]>();
    public AudioClip[] voiceQues;
    public List<AudioClip[]> voiceItem = new List<AudioClip[]>();
    public List<List<Vector3>> localPosItem = new List<List<Vector3>>();
    public List<List<string>> valueItem = new List<List<string>>();
    public List<List<string>> textItem = new List<List<string>>();
    public List<List<int>> mapItem = new List<List<int>>();

    public List<int> idCharacter = new List<int>();
    public List<string> nameCharacter = new List<string>();
    public List<Vector3> localPosCharacter = new List<Vector3>();
    public List<List<string>> nameStatus = new List<List<string>>();
    public List<List<string>> nameAction = new List<List<string>>();
    public List<List<float>> scale = new List<List<float>>();
    public List<List<Vector3>> targetPos = new List<List<Vector3>>();
    public List<List<int>> mapCharacter = new List<List<int>>();
    public List<List<float>> anpha = new List<List<float>>();

    public List<int> idSelection = new List<int>();
    public List<Sprite[]> imageSelection = new List<Sprite[]>();
    public List<List<Vector3>> localPosSelection = new List<List<Vector3>>();

    public List<int> listIndex = new List<int>();
}

[System.Serializable]
public class GameVietChu
{
    public Texture2D BGGameVietChu;
    public string pathVideo;
    public AudioClip[] audioQuestGameVietChu;

    public string[] textAns;
    public Sprite[] itemGameVietChu;
    public AudioClip[] audioAnswerGameVietChu;

    /// <summary>
    /// These character lists repeat the shape of the matching fields in Game2New, without
    /// mapCharacter and anpha.
    /// </summary>
    public List<int> idCharacter = new List<int>();
    public List<string> nameCharacter = new List<string>();
    public List<Vector3> localPosCharacter = new List<Vector3>();
    public List<List<string>> nameStatus = new List<List<string>>();
    public List<List<string>> nameAction = new List<List<string>>();
    public List<List<float>> scale = new List<List<float>>();
    public List<List<Vector3>> targetPos = new List<List<Vector3>>();
}
