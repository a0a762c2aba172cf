using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Only a name-to-flag set lives in memory; the PNG itself sits in the temporary cache folder, so a
/// hit still costs a disk read and decode.
/// </summary>
public class CacheImage : MonoBehaviour
{
    private static Dictionary<string, bool> cache = new Dictionary<string, bool>();

    public static void Clear()
    {
        cache.Clear();
    }
    public static void Set(string name, Texture2D texture)
    {
        cache[name] = true;
        SaveImage(name, texture);
    }
    /// <summary>
    /// Returns null when the name is null or was never Set in this session, or when the file is gone or fails
    /// to decode.
    /// </summary>
    public static Texture2D Get(string name)
    {
        bool result;
        if (name != null && cache.TryGetValue(name, out result))
        {
            Texture2D texture = LoadImage(name);
            if (texture != null)
            {
                return texture;
            }
        }

        return null;
    }
    /// <summary>
    /// True when the name was Set in this session and its file is still there.
    /// </summary>
    public static bool Find(string name)
    {
        return name != null && cache.ContainsKey(name) && File.Exists(Path.Combine(Application.temporaryCachePath, name + "_avatar.png"));
    }

    /// <summary>
    /// Saving is best effort: any write error is swallowed, while the in-memory flag is already set
    /// by Set.
    /// </summary>
    private static void SaveImage(string username, Texture2D image)
    {

        byte[] bytes = image.EncodeToPNG();
        string saveDir = Path.Combine(Application.temporaryCachePath, username + "_avatar.png");

        try
        {
            File.WriteAllBytes(saveDir, bytes);
        }
        catch (System.Exception)
        {
        }
    }
    private static Texture2D LoadImage(string username)
    {
        string saveDir = Path.Combine(Application.temporaryCachePath, username + "_avatar.png");

        byte[] bytes = null;
        try
        {
            bytes = File.ReadAllBytes(saveDir);
        }
        catch (System.Exception)
        {
        }

        if (bytes == null)
        {
            return null;
        }

        // The 100x100 size is only a starting size; LoadImage resizes the texture to the PNG's own
        // dimensions.
        Texture2D texture = new Texture2D(100, 100, TextureFormat.RGB24, false);
        bool load_result = texture.LoadImage(bytes);
        if (load_result)
        {
            return texture;
        }
        return null;
    }
}
