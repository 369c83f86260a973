// Stand-in for the audio visualiser plug-in's Speaker base and SenderAudio peaks that VisualSpeaker reads: plain values
// the host or a test sets (no audio is analysed here).
using UnityEngine;

public class Speaker : MonoBehaviour
{
    public float px, py;
}

public class SenderAudio : MonoBehaviour
{
    /// <summary>Loudness peaks, 0 to 1: the microphone's and the played audio's.</summary>
    public static float peakVoice, peakMusic;
    static SenderAudio() { Engine.Resetting += () => peakVoice = peakMusic = 0f; }
}
