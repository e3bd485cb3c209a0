/*
 * Keeps the audio on/off setting and per-key counters in EncryptedPrefs. The static constructor
 * loads the stored audio mode, defaulting to on, and applies it. Every change is saved and then
 * applied to the sfx and music channel volumes. Level game counts and tip visibility are stored
 * under keys built from the scene or tip ID.
 */
using UnityEngine;

public class GameSettings
{
	public enum AudioMode
	{
		on,
		off
	}
	
	public static AudioMode audioMode = AudioMode.on;
	
	static GameSettings()
	{
		audioMode = (AudioMode)EncryptedPrefs.GetInt("_audio", (int)audioMode);
		SetAudio(audioMode);
	}
	
	public static AudioMode ToggleAudio()
	{
		SetAudio((AudioMode)Utils.CycleEnum(audioMode));
		return audioMode;
	}
	
	public static void SetAudio(AudioMode target)
	{	
		audioMode = target;
		// Saved as a string and read back through GetInt.
		EncryptedPrefs.Set("_audio", ((int)audioMode).ToString());
		ApplyAudio();
	}
	
	public static void AddGameForLevel(string sceneID)
	{
		int games = EncryptedPrefs.GetInt("_lvl_" + sceneID, 0);
		games++;
		EncryptedPrefs.Set("_lvl_" + sceneID, games);
	}
	
	public static int GetGamesForLevel(string sceneID)
	{
		int games = EncryptedPrefs.GetInt("_lvl_" + sceneID, 0);
		return games;
	}
	
	public static void ClearGamesForLevel(string sceneID)
	{
		EncryptedPrefs.Set("_lvl_" + sceneID, 0);
	}
	
	public static void HideTip(string tipID)
	{
		EncryptedPrefs.Set("_tip" + tipID, 0);
	}
	
	public static void UnhideTip(string tipID)
	{
		EncryptedPrefs.Set("_tip" + tipID, 1);
	}
	
	public static bool ShouldShowTip(string tipID)
	{
		// A tip with no stored value is shown; HideTip stores 0 so it stops showing.
		int tipAllowed = EncryptedPrefs.GetInt("_tip" + tipID, 1);
		bool showTip = tipAllowed == 1;
		
		return showTip;
	}
	
	static void ApplyAudio()
	{
		Channel sfxChannel = Channels.GetChannel("sfx");
		Channel musicChannel = Channels.GetChannel("music");
		
		switch(audioMode)
		{
		case AudioMode.on:
			Channels.SetVolumeForChannel(sfxChannel, 1f);
			Channels.SetVolumeForChannel(musicChannel, 1f);
			break;
		case AudioMode.off:
			Channels.SetVolumeForChannel(sfxChannel, 0f);
			Channels.SetVolumeForChannel(musicChannel, 0f);
			break;
		}
	}
}
