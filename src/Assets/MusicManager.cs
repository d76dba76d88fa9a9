/*
 * Plays a looping ambient track and, over it, music tracks picked at random with a random pause
 * between them. The constructor loads the tracks, puts two AudioSources under
 * SystemHolder.instance.liveListObject and starts the ambience. setState switches modes, and
 * doUpdate must be called again and again to move the state on, schedule tracks and lower the
 * ambience.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using static UnityEngine.ParticleSystem;

public class MusicManager
{

    private SoundEffect[] tracks;
    private SoundEffect ambientTrack;

    private AudioSource musicAudioSource;
    private AudioSource ambientAudioSource;

    private MusicState currentState;

    private Stopwatch stopwatch = new Stopwatch();
    /// <summary>
    /// Stopwatch time at which the next track may start; -1 means none is scheduled.
    /// </summary>
    private long nextStartTimeMs = -1;

    private float volumeAdjustDb = -0.0f;

    public MusicManager()
    {
        tracks = new SoundEffect[4] { SoundEffect.load("Music/MyVeryOwnDeadShip", -7f), SoundEffect.load("Music/Factory", -7f), SoundEffect.load("Music/ObservingTheStar", -10f), SoundEffect.load("Music/Searching", -11f) };
        ambientTrack = SoundEffect.load("Music/ambiance", 0);
        ambientAudioSource = new GameObject("AmbientAudioSource").AddComponent<AudioSource>();
        ambientAudioSource.transform.parent = SystemHolder.instance.liveListObject.transform;
        ambientAudioSource.loop = true;
        ambientTrack.play(ambientAudioSource, 0f);

        musicAudioSource = new GameObject("MusicAudioSource").AddComponent<AudioSource>();
        musicAudioSource.transform.parent = SystemHolder.instance.liveListObject.transform;

        stopwatch.Start();
    }

    public void doUpdate()
    {
        // The intro plays to its end before random playback takes over.
        if (currentState == MusicState.PlayFirstTrack && !musicAudioSource.isPlaying)
        {
            setState(MusicState.Playing);
        }
        if (currentState == MusicState.Playing)
        {
            updatePlayingState();
        }

        // The ambience drops 10 dB while music plays.
        ambientAudioSource.volume = SoundEffect.decibelToLinear((musicAudioSource.isPlaying ? -10f : 0) + ambientTrack.volumeAdjustDb);
    }

    private void updatePlayingState()
    {


        if (musicAudioSource.isPlaying) { return; }
        if (nextStartTimeMs == -1)
        {
            // The integer Range leaves out its maximum, so the wait is 60 to 179 seconds. For
            // example, at 5000 ms with 90 drawn, this becomes 95000.
            nextStartTimeMs = stopwatch.ElapsedMilliseconds + (1000 * UnityEngine.Random.Range(60, 180));
        }
        if (stopwatch.ElapsedMilliseconds > nextStartTimeMs)
        {
            // play
            int index = UnityEngine.Random.Range(0, tracks.Length);
            tracks[index].play(musicAudioSource, volumeAdjustDb);
            nextStartTimeMs = -1;
        }

    }

    public void setState(MusicState state)
    {
        // This early return keeps a repeated PlayFirstTrack from restarting the intro.
        if (state == currentState) { return; }
        currentState = state;
        if (state == MusicState.Stopped)
        {
            musicAudioSource.Stop();
        }

        if (state == MusicState.PlayFirstTrack)
        {
            musicAudioSource.Stop();
            tracks[0].play(musicAudioSource, volumeAdjustDb);
            musicAudioSource.time = 4.72f;
        }

        if (state == MusicState.Playing)
        {
            updatePlayingState();
        }
    }
}
