/*
 * Holds a named channel's master volume and fade level, keeps the clips that play through it, and
 * pushes each change out to their sources. Each source's volume is recomputed from the level its
 * clip stored for it, so a master or fade change never loses a single-source fade. Channel fades
 * and single-source fades run as coroutines through Coroutines.Run, and a newer channel fade takes
 * over from an older one through the fadeRun counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManagedChannel : Channel
{
    private string _name;
    private float _masterVolume = 1f;
    private float fadeLevel = 1f;
    /// <summary>
    /// Counts channel fades; each FadeChannel keeps its own number and stops writing fadeLevel once
    /// a later Fade has raised this counter.
    /// </summary>
    private int fadeRun;
    private List<ManagedAudioSet> clips = new List<ManagedAudioSet>();

    public ManagedChannel(string name)
    {
        _name = name;
    }

    public string name
    {
        get { return _name; }
    }

    public float masterVolume
    {
        get { return _masterVolume; }
        set
        {
            _masterVolume = value;
            Update();
        }
    }

    internal float volume
    {
        get { return _masterVolume * fadeLevel; }
    }

    public void Add(ManagedAudioSet clip)
    {
        if (!clips.Contains(clip))
            clips.Add(clip);
    }

    public void Remove(ManagedAudioSet clip)
    {
        clips.Remove(clip);
    }

    public void Update()
    {
        foreach (ManagedAudioSet clip in clips)
            Update(clip);
    }

    public void Update(ManagedAudioSet clip)
    {
        // Every set added to a channel must be a ManagedClip, because the per-source levels are
        // stored there.
        ManagedClip managed = (ManagedClip)clip;
        foreach (AudioSource source in clip.sources)
            managed.SetLevel(source, managed.LevelOf(source));
    }

    // Starts from the source's present volume (a caller may have set it directly).
    public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration)
    {
        float full = mas.desiredVolume * volume;
        // Example: desired volume 0.5, channel volume 0.8 and source volume 0.2 give full = 0.4
        // and a start level of 0.5; when full is 0, the stored level is used so that nothing is
        // divided by zero.
        float src = full > 0f ? aus.volume / full : ((ManagedClip)mas).LevelOf(aus);
        return FadeSingleSource(mas, aus, src, tgt, duration);
    }

    public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration)
    {
        return Coroutines.Run(FadeSource((ManagedClip)mas, aus, src, tgt, duration));
    }

    internal Coroutine Fade(float target, float duration)
    {
        return Coroutines.Run(FadeChannel(++fadeRun, target, duration));
    }

    private IEnumerator FadeSource(ManagedClip clip, AudioSource source, float src, float tgt, float duration)
    {
        Timer t = new Timer(duration, true);
        while (t && source != null)
        {
            clip.SetLevel(source, Mathf.Lerp(src, tgt, t.progress));
            yield return null;
        }
        if (source != null)
            clip.SetLevel(source, tgt);
    }

    private IEnumerator FadeChannel(int run, float target, float duration)
    {
        float start = fadeLevel;
        Timer t = new Timer(duration, true);
        while (t && run == fadeRun)
        {
            fadeLevel = Mathf.Lerp(start, target, t.progress);
            Update();
            yield return null;
        }
        if (run == fadeRun)
        {
            fadeLevel = target;
            Update();
        }
    }
}
