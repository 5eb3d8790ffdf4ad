using System.IO;
using UnityEngine;

/// <summary>
/// Helpers for a picked image: a readable copy of a texture, saving it as PNG and showing it as
/// a sprite.
/// </summary>
public static class ImagePersistor
{
    /// <summary>
    /// A readable copy of the texture, drawn through a render texture, so even a texture loaded
    /// as non-readable (as the gallery gives it) can be encoded.
    /// </summary>
    public static Texture2D DuplicateTexture(Texture2D source)
    {
        RenderTexture renderTexture = RenderTexture.GetTemporary(source.width, source.height, 0,
            RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
        Graphics.Blit(source, renderTexture);
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTexture;

        Texture2D readable = new Texture2D(source.width, source.height);
        readable.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        readable.Apply();

        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(renderTexture);
        return readable;
    }

    /// <summary>
    /// Writes the texture as a PNG file, creating its folder; an older file is replaced.
    /// </summary>
    public static void SaveTextureToFile(Texture2D texture, string path)
    {
        string folder = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }

    /// <summary>
    /// The whole texture as a sprite, pivot in the centre.
    /// </summary>
    public static Sprite SpriteFromTexture(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
