using System;
using UnityEngine;

/// <summary>
/// Small shared helpers. The loaders time their downloads with UnixTimeNow.
/// </summary>
public class Utils : MonoBehaviour
{
    public static Utils instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Milliseconds since 1970-01-01 UTC, so a difference of two calls is a duration in ms.
    /// </summary>
    public long UnixTimeNow()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
