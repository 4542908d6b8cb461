// Stand-ins for the Facebook SDK's analytics events (Facebook.Unity) and the device gallery (NativeGallery).
using System;
using System.IO;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent) => Debug.Log("Facebook event: " + logEvent);
    }
}

public static class NativeGallery
{
    public delegate void MediaPickCallback(string path);

    /// <summary>Answers with the picture the player picks: the file named by the setting GAME_GALLERY_FILE,
    /// or null (cancelled) when it is not set.</summary>
    public static void GetImageFromGallery(MediaPickCallback callback) => callback(Environment.GetEnvironmentVariable("GAME_GALLERY_FILE"));

    public static Texture2D LoadImageAtPath(string path) => File.Exists(path) ? Texture2D.Decode(File.ReadAllBytes(path)) : null;
}
