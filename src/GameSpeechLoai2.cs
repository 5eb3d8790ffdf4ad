/*
 * Same fields as GameSpeech, except that each entry holds a list of answer strings rather than a
 * single one. The lists start empty, and the arrays stay null until assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class GameSpeechLoai2
{
    public Texture2D BgGameSpeech;
    public string pathVideo;

    public AudioClip[] audioQuesGameSpeech;
    public Sprite[] itemGameSpeech;

    public List<int> idCauHoi = new List<int>();

    public List<Vector3> localPosItem = new List<Vector3>();

    /// <summary>
    /// Unity's built-in serializer does not store a nested list like this one, or the nested
    /// character lists below.
    /// </summary>
    public List<List<string>> listStringDapAnGameSpeech = new List<List<string>>();

    public List<int> listTimeOut = new List<int>();

    public List<int> idCharacter = new List<int>();
    public List<string> nameCharacter = new List<string>();
    public List<Vector3> localPosCharacter = new List<Vector3>();
    public List<List<string>> nameStatus = new List<List<string>>();
    public List<List<string>> nameAction = new List<List<string>>();
    public List<List<float>> scale = new List<List<float>>();
    public List<List<Vector3>> targetPos = new List<List<Vector3>>();
}
