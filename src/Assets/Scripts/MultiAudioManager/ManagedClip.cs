/*
 * Describes one named sound set up in the inspector and plays it on a new GameObject, with its own
 * AudioSource for each call. On first access to channel it joins the channel named by channelName,
 * and it stores a level per source so the channel can recompute each source's volume whenever the
 * master, fade or clip volume changes. One-shot sources are destroyed by a coroutine once they
 * stop playing; looping ones are returned and remain until passed to CleanUp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ManagedClip : ManagedAudioSet
{
    public string name;
    public AudioClip clip;
    public string channelName = "sfx";
    public float volume = 1f;

    private List<AudioSource> _sources = new List<AudioSource>();
    // The level of each source (0..1) before clip and channel volume.
    private Dictionary<AudioSource, float> levels = new Dictionary<AudioSource, float>();
    private Channel _channel;

    public List<AudioSource> sources
    {
        get
        {
            // Sources destroyed elsewhere compare equal to null, so every read drops them from
            // both the list and the level table.
            foreach (AudioSource s in _sources)
            {
                if (s == null)
                    levels.Remove(s);
            }
            _sources.RemoveAll(s => s == null);
            return _sources;
        }
    }

    AudioClip ManagedAudioSet.clip
    {
        get { return clip; }
    }

    public float desiredVolume
    {
        get { return volume; }
        set
        {
            volume = value;
            channel.Update(this);
        }
    }

    public Channel channel
    {
        get
        {
            // Assigned through the setter so that the clip also joins that channel's list and
            // receives its volume updates.
            if (_channel == null)
                channel = Channels.GetChannel(channelName);
            return _channel;
        }
        set
        {
            // Leaves the old channel first, so the clip is listed on only one channel at a time.
            if (_channel != null)
                _channel.Remove(this);
            _channel = value;
            if (_channel != null)
                _channel.Add(this);
        }
    }

    public bool isRunning
    {
        get
        {
            foreach (AudioSource s in sources)
            {
                if (s.isPlaying)
                    return true;
            }
            return false;
        }
    }

    public void PlayOnce()
    {
        Play(null, Vector3.zero, 1f, 1f, false);
    }

    public void PlayOnce(float volume)
    {
        Play(null, Vector3.zero, volume, 1f, false);
    }

    public void PlayOnce(Vector3 position)
    {
        Play(null, position, 1f, 1f, false);
    }

    public void PlayOnce(Vector3 position, float volume, float pitch)
    {
        Play(null, position, volume, pitch, false);
    }

    public AudioSource PlayLooping()
    {
        return Play(null, Vector3.zero, 1f, 1f, true);
    }

    public AudioSource PlayLooping(GameObject target)
    {
        return Play(target, Vector3.zero, 1f, 1f, true);
    }

    public AudioSource PlayLooping(Vector3 position)
    {
        return Play(null, position, 1f, 1f, true);
    }

    public void FadeVolumeFor(AudioSource source, float target, float duration)
    {
        channel.FadeSingleSource(this, source, target, duration);
    }

    public void CleanUp(AudioSource source)
    {
        _sources.Remove(source);
        levels.Remove(source);
        if (source != null)
            Object.Destroy(source.gameObject);
    }

    internal float LevelOf(AudioSource source)
    {
        float level;
        // A source without a stored level counts as full level 1.
        return levels.TryGetValue(source, out level) ? level : 1f;
    }

    internal void SetLevel(AudioSource source, float level)
    {
        levels[source] = level;
        source.volume = Channels.VolumeForClip(this, level);
    }

    private AudioSource Play(GameObject target, Vector3 position, float level, float pitch, bool loop)
    {
        GameObject go = new GameObject(name);
        // With a target, the sound object becomes its child at its position and follows it; the
        // position argument is then ignored.
        if (target != null)
        {
            go.transform.parent = target.transform;
            position = target.transform.position;
        }
        go.transform.position = position;

        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.pitch = pitch;
        source.loop = loop;
        sources.Add(source);
        // Set before Play so the first frame already has the channel-scaled volume.
        SetLevel(source, level);
        source.Play();

        // Looping sources remain until the caller hands them to CleanUp.
        if (!loop)
            Coroutines.Run(CleanUpWhenDone(source));
        return source;
    }

    private IEnumerator CleanUpWhenDone(AudioSource source)
    {
        while (source != null && source.isPlaying)
            yield return null;
        CleanUp(source);
    }
}
