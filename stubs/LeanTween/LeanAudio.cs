// Stand-in for the LeanTween library: LeanAudio (no sound output here, the clip played is printed).
using System;
using UnityEngine;

public class LeanAudio
{
    public static void play(AudioClip audio)
    {
        Console.WriteLine("[sound] " + audio.name);
    }
}
