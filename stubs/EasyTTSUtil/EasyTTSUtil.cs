// Stand-in for the EasyTTSUtil text-to-speech plugin: what would be spoken is printed.
using UnityEngine;

public static class EasyTTSUtil
{
    public static void SpeechAdd(string text)
    {
        Debug.Log("Speak: " + text);
    }
}
