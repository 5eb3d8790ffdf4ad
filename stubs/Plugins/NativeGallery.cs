// Stand-in for the NativeGallery plug-in: picking an image from the device's gallery. The picture
// the user would pick is handed in by the host or a test through NativeGallery.standInPickedPath
// (a file path; null, the default, means the user cancels); the callback gets it on the next
// frame. The plug-in itself is not rebuilt.
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void MediaPickCallback(string path);

    /// <summary>The file the user picks next; null cancels the pick.</summary>
    public static string standInPickedPath;

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = standInPickedPath;
        Loop.Post(() => callback?.Invoke(path));
        return Permission.Granted;
    }

    /// <summary>Loads a PNG or JPEG file as a texture; null when it is missing or not an image.</summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true,
        bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath)) return null;
        var texture = new Texture2D(2, 2);
        return texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
    }
}
