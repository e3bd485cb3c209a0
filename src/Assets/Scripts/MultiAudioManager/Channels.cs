/*
 * Keeps one ManagedChannel per name, created on first request and then shared by every clip that
 * names it. A clip plays at its level times its desired volume times the channel's volume, which
 * is master times fade: for example 0.5 * 1 * (0.5 * 0.8) = 0.2.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Channels
{
    private static Dictionary<string, ManagedChannel> channels = new Dictionary<string, ManagedChannel>();

    public static Channel GetChannel(string name)
    {
        ManagedChannel channel;
        if (!channels.TryGetValue(name, out channel))
        {
            channel = new ManagedChannel(name);
            channels.Add(name, channel);
        }
        return channel;
    }

    public static void SetVolumeForChannel(Channel channel, float volume)
    {
        channel.masterVolume = volume;
    }

    // Fades the channel on top of its master volume, so a muted channel stays muted.
    public static void FadeVolumeForChannel(string channel, float target, float duration)
    {
        ((ManagedChannel)GetChannel(channel)).Fade(target, duration);
    }

    public static float VolumeForClip(ManagedClip clip, float level)
    {
        return level * clip.desiredVolume * ((ManagedChannel)clip.channel).volume;
    }
}
