// Stand-in for the NativeShare plugin: what would be shared is printed.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string filePath = null, string url = null, string subject = "", string mimeType = "text/html", bool chooser = false, string chooserText = "Select sharing app")
    {
        Debug.Log("Share: " + body + (url != null ? " " + url : string.Empty) + (filePath != null ? " [" + filePath + "]" : string.Empty));
    }

    public static void ShareOnWhatsApp(string message)
    {
        Debug.Log("Share on WhatsApp: " + message);
    }
}
