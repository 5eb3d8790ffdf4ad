// The host's scene builders: what the scene files would hold, built with the engine stand-in's
// Host API. The tests reuse them so that a test runs a job the way the program joins it.
using System;
using StandIns;
using UnityEngine;

public static class Scenes
{
    /// <summary>Starts a fresh player on the given data folder and builds the first scene.</summary>
    public static void Start(string dataPath)
    {
        Host.Reset(dataPath);
    }
}
