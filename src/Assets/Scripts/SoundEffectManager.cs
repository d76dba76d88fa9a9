/*
 * Plays named sound effects through pooled AudioSources. playOnce takes a source from the end of
 * freeList, or creates one, and moves it to liveList under LiveList before starting the clip.
 * doUpdate, called every fixed step, returns finished sources to freeList under FreeList and
 * deactivates them. Every effect is loaded once in the constructor, and a name not loaded there
 * makes playOnce throw from the dictionary lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundEffectManager
{
    private List<AudioSource> freeList = new();
    private List<AudioSource> liveList = new();

    private Dictionary<string, SoundEffect> soundEffects = new();

    public SoundEffectManager()
    {
        loadEffect("Back", -20);
        loadEffect("Delete", -15);
        loadEffect("Ping", -18);
        loadEffect("PlacePipe", 0);
        for (int i = 0; i < 10; i++)
        {
            // This loads footstep00 through footstep09.
            loadEffect("footstep0" + i, -25);
        }
    }

    public void playOnce(string name, Vector3? position = null)
    {
        var sfx = soundEffects[name];
        AudioSource audioSource = null;
        if (freeList.Count > 0)
        {
            audioSource = freeList[freeList.Count - 1];
            freeList.RemoveAt(freeList.Count - 1);
        }
        else
        {
            var go = new GameObject("AudioSource");
            audioSource = go.AddComponent<AudioSource>();
        }
        liveList.Add(audioSource);
        audioSource.gameObject.SetActive(true);
        audioSource.transform.parent = SystemHolder.instance.liveListObject.transform;
        // With a position the source plays fully 3D there; without one it plays 2D at the origin.
        if (position != null)
        {
            audioSource.gameObject.transform.position = position.Value;
            audioSource.spatialBlend = 1f;
        }
        else
        {
            audioSource.gameObject.transform.position = Vector3.zero;
            audioSource.spatialBlend = 0f;

        }
        sfx.play(audioSource);
    }

    public void doUpdate()
    {
        for (int i = 0; i < liveList.Count;)
        {
            // i advances only when nothing was removed, because RemoveAt shifts the next source
            // into slot i.
            if (!liveList[i].isPlaying)
            {
                var audioSource = liveList[i];
                liveList.RemoveAt(i);
                freeList.Add(audioSource);
                audioSource.transform.parent = SystemHolder.instance.freeListObject.transform;
                audioSource.gameObject.SetActive(false);
            }
            else
            {
                ++i;
            }
        }
    }

    private void loadEffect(string name, float volumeAdjustDb)
    {
        soundEffects[name] = SoundEffect.load(name, volumeAdjustDb);
    }
}
