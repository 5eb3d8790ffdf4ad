/*
 * Serializable data for a game screen with a background, a video path, and item, drop-area and
 * question data. Item and drop-area data are grouped as one array per entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class GameKeoThaNew
{
    public Texture2D BG;
    public string pathVideo;

    public List<Vector3[]> localPosItem = new List<Vector3[]>();
    public List<string[]> textItem = new List<string[]>();
    public List<Sprite[]> spriteItem = new List<Sprite[]>();

    public List<Vector3[]> localPosVungChon = new List<Vector3[]>();
    public List<string[]> textVungChon = new List<string[]>();
    public List<Sprite[]> spriteVungChon = new List<Sprite[]>();

    public AudioClip[] voiceQues;
    public Sprite[] spriteQues;
    public Vector3[] localPosQues;
}
