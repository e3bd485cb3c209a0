/*
 * Ties an AudioClip to its AudioSources, a settable desiredVolume and a settable Channel.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ManagedAudioSet
{
    List<AudioSource> sources { get; }
    float desiredVolume { get; set; }
    AudioClip clip { get; }
    Channel channel { get; set; }
}
