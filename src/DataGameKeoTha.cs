/*
 * Plain data holder for one question: a question voice, a target zone's sprite and local position,
 * per-item sprites, voices, positions and bool values, and a text.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DataGameKeoTha
{
    public Vector3 localPosVungChon;
    public Sprite spriteVungChon;
    public AudioClip voiceCauHoi;
    public List<Sprite> sprite = new List<Sprite>();
    public List<AudioClip> voice = new List<AudioClip>();
    public List<Vector3> localPos = new List<Vector3>();
    public List<bool> value = new List<bool>();
    public string content;
}
