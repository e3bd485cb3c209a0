/*
 * Drives the game's managed audio through engine frames: each test resets the game, registers two
 * music clips and one sound effect, then checks source volumes and lifetimes as fades, one-shot
 * playback and muting run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// M13: music cross-fades, managed clips and channel volumes.
public class AudioTests {
	/// <summary>
	/// Mono at 1000 Hz, so the sample count is seconds × 1000: 0.5 s gives 500 samples.
	/// </summary>
	static ManagedClip Clip(string name, string channel, float seconds) {
		ManagedClip c = new ManagedClip();
		c.name = name;
		c.channelName = channel;
		c.clip = AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false, false);
		return c;
	}

	static ManagedAudio Start() {
		Restart.Game();
		ManagedAudio audio = new GameObject("audio").AddComponent<ManagedAudio>();
		audio.clips = new List<ManagedClip> { Clip("theme", "music", 60), Clip("boss", "music", 60), Clip("swoosh", "sfx", 0.5f) };
		return audio;
	}

	[Fact]
	public void M13_CrossFadeMusic_BringsNewTrackInAndOldOut() {
		Start();
		Music music = new GameObject("music").AddComponent<Music>();
		music.trackIDs = new List<string> { "theme", "boss" };
		Engine.Frame();
		music.CrossFadeMusic("theme", 1f, 1f);
		Engine.Frames(70);
		AudioSource theme = ManagedAudio.GetClip("theme").sources[0];
		Assert.Equal(1f, theme.volume, 3);
		music.CrossFadeMusic("boss", 1f, 1f);
		Engine.Frames(30);
		AudioSource boss = ManagedAudio.GetClip("boss").sources[0];
		// 30 frames into a 1 s fade, both tracks should sit near half volume.
		Assert.Equal(0.5f, theme.volume, 1);
		Assert.Equal(0.5f, boss.volume, 1);
		Engine.Frames(40);
		Assert.Equal(1f, boss.volume, 3);
		Assert.True(boss.isPlaying);
		// The faded-out source is expected to be destroyed, so it compares equal to null.
		Assert.True(theme == null);
		// The new track fades to the volume asked for.
		music.CrossFadeMusic("theme", 0.5f, 1f);
		Engine.Frames(70);
		Assert.Equal(0.5f, ManagedAudio.GetClip("theme").sources[0].volume, 3);
	}

	[Fact]
	public void M13_ClipPlayedOnce_EndsAndIsCleanedUp() {
		Start();
		ManagedClip swoosh = ManagedAudio.GetClip("swoosh");
		swoosh.PlayOnce(new Vector3(1, 2, 0));
		AudioSource s = swoosh.sources[0];
		// The 0.5 s clip still runs at 20 frames (about 0.33 s) and has ended by 35 (about 0.58
		// s), when its source must also be gone.
		Engine.Frames(20);
		Assert.True(swoosh.isRunning);
		Engine.Frames(15);
		Assert.False(swoosh.isRunning);
		Assert.Empty(swoosh.sources);
		Assert.True(s == null);
	}

	[Fact]
	public void M13_MutingAChannel_SilencesItsClips() {
		Start();
		AudioSource sfx = ManagedAudio.GetClip("swoosh").PlayLooping();
		AudioSource theme = ManagedAudio.GetClip("theme").PlayLooping();
		Channels.SetVolumeForChannel(Channels.GetChannel("sfx"), 0f);
		Assert.Equal(0f, sfx.volume);
		Assert.Equal(1f, theme.volume);
		GameSettings.SetAudio(GameSettings.AudioMode.off);
		Assert.Equal(0f, theme.volume);
		// Switching audio back on is expected to restore sfx to 1 despite its muted channel.
		GameSettings.SetAudio(GameSettings.AudioMode.on);
		Assert.Equal(1f, sfx.volume);
	}
}
