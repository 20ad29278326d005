// Stand-in for the NativeGallery plugin: the picked image is the PNG file the host names (NativeCamera.PhotoPath).
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Granted = 1 }

    public delegate void MediaPickCallback(string path);

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*", int maxSize = -1)
    {
        string path = NativeCamera.PhotoPath;
        Engine.Post(() => callback(path));
        return Permission.Granted;
    }

    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        return NativeCamera.LoadImageAtPath(imagePath);
    }
}
