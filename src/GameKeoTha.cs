/*
 * Serializable data for one game screen: a background texture, a video path, two sets of
 * positions, sprites and audio clips, flags and text for the placed items, character settings and
 * selection sets. It has no methods, so other code fills and reads its fields. The lists start
 * empty, while the arrays stay null until they are assigned. Nothing here keeps the lengths of
 * related lists in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class GameKeoTha
{
    public Texture2D BGGameKeoTha;
    public string pathVideo;

    public List<Vector3> localPosVungChon = new List<Vector3>();
    public List<Vector3> localPosGameKeoTha = new List<Vector3>();
    public List<bool> valueGameKeoTha = new List<bool>();
    public List<string> content = new List<string>();
    public Sprite[] spriteVungChon;
    public AudioClip[] audioQuesGameKeoTha;
    public Sprite[] spriteGameKeoTha;
    public AudioClip[] audioAnswerGameKeoTha;
    public List<int> idCharacter = new List<int>();
    public List<string> nameCharacter = new List<string>();
    public List<Vector3> localPosCharacter = new List<Vector3>();
    /// <summary>
    /// Each inner list belongs to one entry of the outer list. Unity's built-in serializer does not
    /// store nested lists like this one and the four below it.
    /// </summary>
    public List<List<string>> nameStatus = new List<List<string>>();
    public List<List<string>> nameAction = new List<List<string>>();
    public List<List<float>> scale = new List<List<float>>();
    public List<List<float>> anpha = new List<List<float>>();
    public List<List<Vector3>> targetPos = new List<List<Vector3>>();

    public List<int> idSelection = new List<int>();
    public List<Sprite[]> imageSelection = new List<Sprite[]>();
    public List<List<Vector3>> localPosSelection = new List<List<Vector3>>();

    public List<int> listIndex = new List<int>();
}
