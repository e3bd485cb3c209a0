/*
 * Finds a clip by name in the first ManagedAudio found in the scene and caches that object; when
 * there is no such object or no clip with that name, the result is null.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagedAudio : MonoBehaviour
{
    public List<ManagedClip> clips = new List<ManagedClip>();

    private static ManagedAudio instance;

    public static ManagedClip GetClip(string name)
    {
        if (instance == null)
            instance = (ManagedAudio)FindObjectOfType(typeof(ManagedAudio));
        if (instance == null)
            return null;

        foreach (ManagedClip clip in instance.clips)
        {
            if (clip.name == name)
                return clip;
        }
        return null;
    }
}
