/*
 * Audio channel holding ManagedAudioSet entries, with settable masterVolume, read-only name,
 * Update for all or one set, and single-source fades returned as coroutines.
 */
using UnityEngine;

public interface Channel
{
    float masterVolume { get;  set; }
    string name { get; }

    void Add(ManagedAudioSet clip);
    void Remove(ManagedAudioSet clip);
    void Update();
    void Update(ManagedAudioSet clip);

    Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration);
    /// <summary>
    /// This overload also takes a start volume src.
    /// </summary>
    Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration);
}
