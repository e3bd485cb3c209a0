using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

// M5-M10, M14: the AV bar, pause and controls, the quit dialog, hints, results, high scores and save data, run in the example's level.
public class ScreenJobTests {
	// A new session (a new process): the save data and the settings read from PlayerPrefs again.
	static void Start() {
		Engine.Reset();
		Engine.Screen(Scenes.W, Scenes.H);
		Engine.externalCall = Page.ExternalCall;
		typeof(EncryptedPrefs).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		NewProcess();
		typeof(LevelSelection).GetProperty("selectedLevel").SetValue(null, null);
		typeof(CharacterSelection).GetProperty("selectedCharacter").SetValue(null, null);
		Scenes.Register();
	}

	// GameSettings reads the audio setting in its static constructor, which a process runs once: it runs again here.
	static void NewProcess() {
		DynamicMethod init = new DynamicMethod("GameSettings.cctor", null, Type.EmptyTypes, typeof(GameSettings).Module, true);
		ILGenerator il = init.GetILGenerator();
		il.Emit(OpCodes.Call, typeof(GameSettings).TypeInitializer);
		il.Emit(OpCodes.Ret);
		((Action)init.CreateDelegate(typeof(Action)))();
	}

	// The level, entered as CheckForInit does on its first load: the controls overlay shows and pauses until Continue.
	static void Level(params Action[] extra) {
		Start();
		Application.LoadLevel("_Init");
		Engine.Frame();
		Application.LoadLevel("Level_1");
		Engine.Frame();
		foreach (Action a in extra) a();
		Engine.Frames(60);
	}

	// Runs with the save data kept in a file, as the example keeps it, so that a restart reads it back.
	static void WithPrefsFile(Action<string> run) {
		string file = Path.GetTempFileName();
		Engine.prefsFile = file;
		try { run(file); } finally {
			Engine.prefsFile = null;
			File.Delete(file);
			GameSettings.SetAudio(GameSettings.AudioMode.on);
		}
	}

	static void Click(string element, int frames = 5) {
		Rect r = Master2D.Rectangle(element);
		float x = r.x + r.width / 2, y = Screen.height - (r.y + r.height / 2);
		Engine.Mouse(x, y, true);
		Engine.Frame();
		Engine.Mouse(x, y, false);
		Engine.Frames(frames);
	}

	static void Press(KeyCode key, int frames = 1) {
		Engine.Key(key, true);
		Engine.Frame();
		Engine.Key(key, false);
		Engine.Frames(frames);
	}

	static bool Drew(string text) { return Engine.drawn.Any(d => d.text == text); }

	static T Tagged<T>(string tag) where T : Component { return GameObject.FindWithTag(tag).GetComponentInChildren<T>(); }

	static HUDIconButton AV(string id) { return Tagged<AVButtons>("AVButtons").buttons.First(b => b.identifier == id).button; }

	static float Grey() { return Tagged<GrayscaleMapEffect>("MainCamera").strength; }

	static DialogPoint Hint(string text, float x) {
		GameObject g = new GameObject("Hint " + text);
		g.tag = "DialogPoint";
		g.transform.position = new Vector3(x, 1.6f, 0);
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(1, 3, 4);
		DialogPoint d = g.AddComponent<DialogPoint>();
		d.title = "gramp_dialog";
		d.text = text;
		d.button = "hint_close";
		return d;
	}

	static void Walk(Func<bool> until) {
		Engine.Axis("Horizontal", 1);
		for (int i = 0; i < 300 && !until(); i++) Engine.Frame();
		Engine.Axis("Horizontal", 0);
	}

	// Ends the level by the player's death with no life left; the result screen shows after its 3 s and its fades.
	static void GameOver(uint score) {
		Scoring.instance.score = score;
		GameInfo.playerLives = 1;
		Game.Die();
		Engine.Frames(400);
	}

	[Fact]
	public void M5_AVBar_AudioOffIsKeptAcrossARestart_FullscreenTogglesBothWays() {
		WithPrefsFile(file => {
			Level();
			Click("PAUSE_CONTINUE", 30);
			Click("AV_BUTTON_0");
			Assert.Equal(GameSettings.AudioMode.off, GameSettings.audioMode);
			Assert.Equal(0, Channels.GetChannel("music").masterVolume);

			Level();
			Assert.Equal(GameSettings.AudioMode.off, GameSettings.audioMode);
			Assert.Equal(0, Channels.GetChannel("sfx").masterVolume);
			Assert.Equal("av_audio_off", AV("audio").GetComponent<HUDIcon>().texture.name);

			Click("AV_BUTTON_1");
			Assert.True(Screen.fullScreen);
			Assert.Equal(1920, Screen.width);
			Click("AV_BUTTON_1");
			Assert.False(Screen.fullScreen);
			Assert.Equal(Scenes.W, Screen.width);
		});
	}

	[Fact]
	public void M5_AVBar_HelpAndCloseHiddenOnTheSelectionScreen_AllShownInALevel() {
		Start();
		Application.LoadLevel("_SelectionScreen");
		Engine.Frames(60);
		Assert.Equal(new[] { false, false, true, true }, new[] { "audio", "fullscreen", "help", "close" }.Select(id => AV(id).disabled));
		Assert.Equal(0, AV("close").alpha);
		Click("SELECTION_START", 120);
		Assert.Equal("Level_1", Application.loadedLevelName);
		Assert.All(new[] { "audio", "fullscreen", "help", "close" }, id => Assert.False(AV(id).disabled));
		Assert.Equal(1, AV("close").alpha);
	}

	[Fact]
	public void M6_HelpPausesTimeGreysTheScreenAndFadesTheHud_ContinueResumes() {
		Level();
		Assert.Equal(0, Time.timeScale);
		Assert.True(Tagged<Controls>("Controls").activated);
		Click("PAUSE_CONTINUE", 60);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, Grey());

		Click("AV_BUTTON_2", 60);
		float time = Time.time;
		Engine.Frames(30);
		Assert.Equal(time, Time.time);
		Assert.Equal(0.8f, Grey(), 3);
		Assert.Equal(0, HUD.instance.healthBar.alpha);
		Assert.True(Drew("PAUSED"));

		Click("PAUSE_CONTINUE", 60);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Time.time > time);
		Assert.Equal(0, Grey());
		Assert.Equal(1, HUD.instance.healthBar.alpha);
		Assert.False(Drew("PAUSED"));
	}

	[Fact]
	public void M6_KeyHTogglesTheControls() {
		Level();
		Click("PAUSE_CONTINUE", 60);
		Press(KeyCode.H, 60);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Drew("Move"));
		Press(KeyCode.H, 60);
		Assert.Equal(1, Time.timeScale);
		Assert.False(Drew("Move"));
	}

	[Fact]
	public void M7_QuitDialog_ContinueClosesIt_QuitLoadsTheSelectionScreen() {
		Level();
		Click("PAUSE_CONTINUE", 60);
		Click("AV_BUTTON_3", 200);
		DialogWriter dialog = Tagged<DialogWriter>("Dialog");
		Assert.Equal(DialogWriter.GrampsMode.quit, dialog.mode);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Drew("Leaving already? Your progress in this level will be lost."));

		Click("DIALOG_CONTINUE", 60);
		Assert.False(dialog.activated);
		Assert.Equal(1, Time.timeScale);

		Click("AV_BUTTON_3", 60);
		Click("DIALOG_QUIT", 60);
		Assert.Equal("_SelectionScreen", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void M8_Hint_TypesWhileTimeIsFrozen_IsRememberedAcrossARestart_KeyOShowsItAgain() {
		WithPrefsFile(file => {
			Level(() => Hint("tip_jump", 3));
			Click("PAUSE_CONTINUE", 30);
			DialogWriter dialog = Tagged<DialogWriter>("Dialog");
			Walk(() => dialog.activated);
			Assert.Equal(DialogWriter.GrampsMode.hints, dialog.mode);
			Assert.Equal(0, Time.timeScale);
			float time = Time.time;
			Engine.Frames(25);
			Assert.Contains(Engine.drawn, d => d.text != null && d.text.Length > 0 && d.text != "tip_jump" && "tip_jump".StartsWith(d.text));
			Engine.Frames(30);
			Assert.True(Drew("tip_jump"));
			Assert.True(Drew("hint_close"));
			Assert.Equal(time, Time.time);
			Click("DIALOG_BUTTON", 60);
			Assert.False(dialog.activated);
			Assert.Equal(1, Time.timeScale);
			Assert.False(GameSettings.ShouldShowTip("tip_jump"));

			DialogPoint hint = null;
			Level(() => hint = Hint("tip_jump", 3));
			Assert.False(hint.gameObject.activeSelf);
			Press(KeyCode.O);
			Assert.True(hint.gameObject.activeSelf);
			Assert.True(GameSettings.ShouldShowTip("tip_jump"));
		});
	}

	[Fact]
	public void M8_AHintClosesOnItsKey_AndTheQuitDialogAfterItShowsTheQuitText() {
		Level(() => Hint("tip_block", 3));
		Click("PAUSE_CONTINUE", 30);
		DialogWriter dialog = Tagged<DialogWriter>("Dialog");
		Walk(() => dialog.activated);
		Engine.Frames(80);
		Press(KeyCode.Return, 60);
		Assert.False(dialog.activated);
		Assert.Equal(1, Time.timeScale);

		Click("AV_BUTTON_3", 200);
		Assert.Equal(DialogWriter.GrampsMode.quit, dialog.mode);
		Assert.True(Drew("Leaving already? Your progress in this level will be lost."));
		Assert.True(Drew("Quit"));
	}

	[Fact]
	public void M9_Victory_ShowsTheScoreWithTimeBonusAndStats_UnlocksTheNextLevel_MainMenuReturns() {
		Start();
		Application.LoadLevel("_SelectionScreen");
		Engine.Frames(60);
		Click("SELECTION_START", 120);
		Scoring.instance.score = 1000;
		Game.ForceVictory();
		Engine.Frames(60);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Drew("MISSION COMPLETED"));
		Engine.Frames(250);
		float bonus = Scoring.instance.timeBonus;
		Assert.InRange(bonus, 2400, 2500);
		Assert.True(Drew("SCORE: " + Mathf.Floor(1000 + bonus)));
		Assert.True(Drew("KILLS:"));
		Assert.True(Drew("TIME:"));
		Assert.Equal(1, GameSettings.GetGamesForLevel("1"));

		Click("RESULT_MAIN", 60);
		Assert.Equal("_SelectionScreen", Application.loadedLevelName);
		Engine.Frames(30);
		Assert.True(((LevelSelection)UnityEngine.Object.FindObjectOfType(typeof(LevelSelection))).levels[1].available);
	}

	[Fact]
	public void M9_GameOver_ShowsFailedWithoutBonus_CountsNoGame() {
		Level();
		Click("PAUSE_CONTINUE", 30);
		GameOver(500);
		Assert.Equal(Game.State.GameOver, Game.state);
		Assert.True(Drew("MISSION FAILED"));
		Assert.True(Drew("SCORE: 500"));
		Assert.Equal(0, GameSettings.GetGamesForLevel("1"));
	}

	[Fact]
	public void M10_TwoSubmittedScores_AreRankedBestFirstOnTheLeaderboard() {
		Unity3dProxy.gameIdToLoad = "m10-" + Guid.NewGuid();
		try {
			foreach (uint score in new uint[] { 300, 900 }) {
				Level();
				Click("PAUSE_CONTINUE", 30);
				GameOver(score);
				Click("RESULT_SUBMIT", 120);
				Assert.True(Drew("SCORE SUBMITTED"));
			}
			Rect row = Master2D.Rectangle("LEADERBOARD_TABLE", 3, 0), next = Master2D.Rectangle("LEADERBOARD_TABLE", 3, 1);
			Assert.Equal("900", Engine.drawn.Last(d => d.rect.y == row.y && d.rect.x == row.x).text);
			Assert.Equal("300", Engine.drawn.Last(d => d.rect.y == next.y && d.rect.x == next.x).text);
			Assert.Equal(new[] { 1, 2 }, Tagged<Highscores>("Highscores").results.Select(r => r.rank));
		} finally {
			Unity3dProxy.gameIdToLoad = "null";
		}
	}

	[Fact]
	public void M10_DataThePageCannotHaveSent_LeavesAnEmptyList() {
		Level();
		Highscores scores = Tagged<Highscores>("Highscores");
		GameObject.Find("Unity3dProxy").SendMessage("onLoadHighScores", "server down");
		Assert.Empty(scores.results);
		Assert.Contains(Engine.log, l => l.StartsWith("Warning: Error while parsing highscore table"));
	}

	[Fact]
	public void M10_ThePageStartParameters_ReachTheParameterGetter() {
		Start();
		ParameterGetter p = ParameterGetter.Create();
		Assert.True(p.ready);
		Assert.Equal(Page.gameId, p.parameters["gameId"]);
		Assert.Equal(Page.userName, p.parameters["userName"]);
	}

	[Fact]
	public void M14_ATamperedPrefsFile_IsIgnoredAfterARestart() {
		WithPrefsFile(file => {
			Level();
			Click("PAUSE_CONTINUE", 30);
			Click("AV_BUTTON_0");
			Assert.Equal(GameSettings.AudioMode.off, GameSettings.audioMode);
			File.WriteAllText(file, File.ReadAllText(file).Replace("_audio%7C1%7C", "_audio%7C1%7C_lvl_1%7C5%7C"));
			Level();
			Assert.Equal(GameSettings.AudioMode.on, GameSettings.audioMode);
			Assert.Equal(0, GameSettings.GetGamesForLevel("1"));
		});
	}
}
