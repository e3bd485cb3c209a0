using System.Reflection;
using UnityEngine;
using Xunit;

// M14: save data kept in PlayerPrefs through EncryptedPrefs, with a hash check.
public class SaveDataTests {
	// A new session: EncryptedPrefs reads PlayerPrefs again on its next use.
	static void NewSession() {
		typeof(EncryptedPrefs).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	static void Start() {
		Engine.Reset();
		NewSession();
	}

	[Fact]
	public void M14_GamesPerLevel_SurviveAFreshLoadFromPlayerPrefs() {
		Start();
		GameSettings.AddGameForLevel("dojo");
		GameSettings.AddGameForLevel("dojo");
		GameSettings.HideTip("jump");
		NewSession();
		Assert.Equal(2, GameSettings.GetGamesForLevel("dojo"));
		Assert.False(GameSettings.ShouldShowTip("jump"));
	}

	[Fact]
	public void M14_DataWhoseHashDoesNotMatch_IsIgnored() {
		Start();
		GameSettings.AddGameForLevel("dojo");
		string data = PlayerPrefs.GetString("_ep");
		Assert.Contains("_lvl_dojo|1|", data);
		PlayerPrefs.SetString("_ep", data.Replace("_lvl_dojo|1|", "_lvl_dojo|9|"));
		NewSession();
		Assert.Equal(0, GameSettings.GetGamesForLevel("dojo"));
	}

	[Fact]
	public void M14_SetData_RestoresWhatGetDataGave() {
		Start();
		EncryptedPrefs.Set("_lvl_dojo", 4);
		string saved = EncryptedPrefs.GetData();
		EncryptedPrefs.Set("_lvl_dojo", 7);
		EncryptedPrefs.SetData(saved);
		Assert.Equal(4, EncryptedPrefs.GetInt("_lvl_dojo"));
		NewSession();
		Assert.Equal(4, EncryptedPrefs.GetInt("_lvl_dojo"));
	}
}
