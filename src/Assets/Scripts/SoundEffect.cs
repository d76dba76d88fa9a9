/*
 * Pairs an AudioClip with a base volume in decibels. load reads the clip from Resources under
 * Sound/, and play puts it on a given AudioSource, adds a per-call decibel offset and starts it.
 */
using System;
using UnityEngine;

public struct SoundEffect
{
    AudioClip clip;

    public float volumeAdjustDb { get; private set; }
    
    public void play(AudioSource audioSource, float volumeAdjustDb = 0f)
    {
        audioSource.clip = clip;
        float adjustedDecibelVolume = this.volumeAdjustDb + volumeAdjustDb;
        // A total of -60 dB or below is set to zero instead of being converted. For example, a
        // base of -20 with the default 0 offset gives 10^(-20/20) = 0.1.
        if (adjustedDecibelVolume <= -60)
        {
            audioSource.volume = 0;
        }
        else
        {
            audioSource.volume = decibelToLinear(adjustedDecibelVolume);
        }
        audioSource.Play();
    }

    public static SoundEffect load(string name, float volumeAdjustDb)
    {
        var audioClip = Resources.Load<AudioClip>("Sound/" + name);
        SUtil.ReleaseAssert(audioClip != null);
        return new SoundEffect
        {
            clip = audioClip,
            volumeAdjustDb = volumeAdjustDb
        };
    }

    public static float linearToDecibel(float linear)
    {
        return 20f * MathF.Log10(linear);
    }

    public static float decibelToLinear(float decibel)
    {
        return MathF.Pow(10f, decibel / 20f);
    }
}
