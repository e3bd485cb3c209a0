/*
 * Checks that save data survives restarts. Each test runs inside Restart.WithPrefsFile, writes
 * through GameSettings or EncryptedPrefs, calls Restart.Game, and reads the values back.
 */
using UnityEngine;
using Xunit;

// M14: save data kept in PlayerPrefs through EncryptedPrefs, with a hash check; a restart reads PlayerPrefs back from the prefs file.
public class SaveDataTests {
	[Fact]
	public void M14_GamesPerLevel_SurviveAFreshLoadFromPlayerPrefs() {
		Restart.WithPrefsFile(file => {
			Restart.Game();
			GameSettings.AddGameForLevel("dojo");
			GameSettings.AddGameForLevel("dojo");
			GameSettings.HideTip("jump");
			Restart.Game();
			Assert.Equal(2, GameSettings.GetGamesForLevel("dojo"));
			Assert.False(GameSettings.ShouldShowTip("jump"));
		});
	}

	[Fact]
	public void M14_DataWhoseHashDoesNotMatch_IsIgnored() {
		Restart.WithPrefsFile(file => {
			Restart.Game();
			GameSettings.AddGameForLevel("dojo");
			// The string under _ep holds entries as key|value|. Changing the dojo count from 1 to
			// 9 without a matching hash must make the restart read 0.
			string data = PlayerPrefs.GetString("_ep");
			Assert.Contains("_lvl_dojo|1|", data);
			PlayerPrefs.SetString("_ep", data.Replace("_lvl_dojo|1|", "_lvl_dojo|9|"));
			Restart.Game();
			Assert.Equal(0, GameSettings.GetGamesForLevel("dojo"));
		});
	}

	[Fact]
	public void M14_SetData_RestoresWhatGetDataGave() {
		Restart.WithPrefsFile(file => {
			Restart.Game();
			EncryptedPrefs.Set("_lvl_dojo", 4);
			string saved = EncryptedPrefs.GetData();
			EncryptedPrefs.Set("_lvl_dojo", 7);
			// SetData must restore the snapshot taken at 4 over the later 7, and the restored
			// value must outlast a restart.
			EncryptedPrefs.SetData(saved);
			Assert.Equal(4, EncryptedPrefs.GetInt("_lvl_dojo"));
			Restart.Game();
			Assert.Equal(4, EncryptedPrefs.GetInt("_lvl_dojo"));
		});
	}
}
