// Stand-in for the NativeShare plug-in: the device's share sheet. Nothing is shown; each Share is
// recorded in NativeShare.Shared (the text shared) and logged. The plug-in itself is not rebuilt.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    /// <summary>The texts shared so far, oldest first.</summary>
    public static readonly List<string> Shared = new List<string>();

    string text = "";

    public NativeShare SetText(string text)
    {
        this.text = text ?? "";
        return this;
    }

    public void Share()
    {
        Shared.Add(text);
        Debug.Log("Share: " + text);
    }
}
