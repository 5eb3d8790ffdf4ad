/*
 * Serializable holder for a single string path to a local video.
 */
using System;
using UnityEngine;
[Serializable]
public class GameVideo
{
    public string pathVideoLocal;
}
