// Stand-in for the NativeCamera plugin: the "photo" taken is the PNG file the host names (NativeCamera.PhotoPath).
using System.IO;
using UnityEngine;

public static class NativeCamera
{
    public enum Permission { Granted = 1 }

    public delegate void CameraCallback(string path);

    /// Set by the host's `photo <file>` command; null means the user cancels the camera and the gallery.
    public static string PhotoPath;

    public static Permission TakePicture(CameraCallback callback, int maxSize = -1)
    {
        string path = PhotoPath;
        Engine.Post(() => callback(path));
        return Permission.Granted;
    }

    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath)) return null;
        Texture2D texture = new Texture2D(2, 2);
        return texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
    }
}
