/*
 * Drives the game's menus and screens through scene loads, clicks on named GUI rectangles and key
 * presses. It then checks time scale, drawn text, camera effects, saved settings and leaderboard
 * rows. Start restarts the game with the page's external call and registers the scenes. Level
 * enters Level_1 through _Init and runs any extra setup one frame after the load. GameOver ends a
 * level, and Score reads a leaderboard row. Tests that need saved data across a restart wrap their
 * steps in Restart.WithPrefsFile.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// M5-M10, M14: the AV bar, pause and controls, the quit dialog, hints, results, high scores and save data, run in the example's level.
public class ScreenJobTests {
	// A new page load in the web page: the save data and the settings read from PlayerPrefs again.
	static void Start() {
		Restart.Game(Page.ExternalCall);
		Engine.Screen(Scenes.W, Scenes.H);
		Scenes.Register();
	}

	// The level, entered as CheckForInit does on its first load: the controls overlay shows and pauses until Continue.
	static void Level(params Action[] extra) {
		Start();
		Application.LoadLevel("_Init");
		Engine.Frame();
		Application.LoadLevel("Level_1");
		Engine.Frame();
		// Extra actions run one frame after Level_1 loads and before the 60 settling frames, so
		// anything they add is in the scene during those frames.
		foreach (Action a in extra) a();
		Engine.Frames(60);
	}

	static T Tagged<T>(string tag) where T : Component { return GameObject.FindWithTag(tag).GetComponentInChildren<T>(); }

	static HUDIconButton AV(string id) { return Tagged<AVButtons>("AVButtons").buttons.First(b => b.identifier == id).button; }

	// The score the leaderboard drew last in a row.
	static string Score(int row) {
		// The cell comes from column 3 of the row in LEADERBOARD_TABLE, and the last drawn item at
		// that cell's x and y supplies the text.
		Rect cell = Master2D.Rectangle("LEADERBOARD_TABLE", 3, row);
		return Engine.drawn.Last(d => d.rect.y == cell.y && d.rect.x == cell.x).text;
	}

	static float Grey() { return Tagged<GrayscaleMapEffect>("MainCamera").strength; }

	static DialogPoint Hint(string text, float x) {
		GameObject g = new GameObject("Hint " + text);
		g.tag = "DialogPoint";
		// The trigger is 1 wide, 3 tall and 4 deep at height 1.6, centred on z 0 at the given x,
		// so a character walking along x enters it.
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

	// Ends the level by the player's death with no life left; the result screen shows after its 3 s and its fades.
	static void GameOver(uint score) {
		Scoring.instance.score = score;
		// Setting lives to 1 makes Game.Die end the level, and the 400 frames cover the wait and
		// fades before the result screen.
		GameInfo.playerLives = 1;
		Game.Die();
		Engine.Frames(400);
	}

	[Fact]
	public void M5_AVBar_AudioOffIsKeptAcrossARestart_FullscreenTogglesBothWays() {
		Restart.WithPrefsFile(file => {
			Level();
			Play.Click("PAUSE_CONTINUE", 30);
			// Clicking AV_BUTTON_0 turns audio off and zeroes the music channel. After Level
			// restarts the game, the off mode, the zero sfx channel and the off icon must all
			// persist.
			Play.Click("AV_BUTTON_0");
			Assert.Equal(GameSettings.AudioMode.off, GameSettings.audioMode);
			Assert.Equal(0, Channels.GetChannel("music").masterVolume);

			Level();
			Assert.Equal(GameSettings.AudioMode.off, GameSettings.audioMode);
			Assert.Equal(0, Channels.GetChannel("sfx").masterVolume);
			Assert.Equal("av_audio_off", AV("audio").GetComponent<HUDIcon>().texture.name);

			// AV_BUTTON_1 switches fullscreen on at a width of 1920 and back off at Scenes.W.
			Play.Click("AV_BUTTON_1");
			Assert.True(Screen.fullScreen);
			Assert.Equal(1920, Screen.width);
			Play.Click("AV_BUTTON_1");
			Assert.False(Screen.fullScreen);
			Assert.Equal(Scenes.W, Screen.width);
		});
	}

	[Fact]
	public void M5_AVBar_HelpAndCloseHiddenOnTheSelectionScreen_AllShownInALevel() {
		Start();
		Application.LoadLevel("_SelectionScreen");
		Engine.Frames(60);
		// On the selection screen help and close are disabled and close is fully transparent. In
		// the level all four must be enabled and close opaque.
		Assert.Equal(new[] { false, false, true, true }, new[] { "audio", "fullscreen", "help", "close" }.Select(id => AV(id).disabled));
		Assert.Equal(0, AV("close").alpha);
		Play.Click("SELECTION_START", 120);
		Assert.Equal("Level_1", Application.loadedLevelName);
		Assert.All(new[] { "audio", "fullscreen", "help", "close" }, id => Assert.False(AV(id).disabled));
		Assert.Equal(1, AV("close").alpha);
	}

	// A disabled button moved by the bar stays unclickable; a button shown again is enabled and clicks.
	[Fact]
	public void M5_AVBar_ADisabledButtonStaysDisabledWhenMoved_AShownButtonClicks() {
		Start();
		Application.LoadLevel("_SelectionScreen");
		Engine.Frames(60);
		AVButtons bar = Tagged<AVButtons>("AVButtons");
		// Disabling audio and hiding fullscreen rearranges the bar. A click at the first place
		// must leave audio on, and showing fullscreen again must make its button enabled and
		// clickable at the second place.
		bar.DisableButton("audio");
		bar.HideButton("fullscreen");
		Play.Click("AV_BUTTON_0");
		Assert.Equal(GameSettings.AudioMode.on, GameSettings.audioMode);
		bar.ShowButton("fullscreen");
		Assert.False(AV("fullscreen").disabled);
		Play.Click("AV_BUTTON_1");
		Assert.True(Screen.fullScreen);
	}

	[Fact]
	public void M6_HelpPausesTimeGreysTheScreenAndFadesTheHud_ContinueResumes() {
		Level();
		// Level leaves time stopped with the controls overlay up until Continue is clicked.
		Assert.Equal(0, Time.timeScale);
		Assert.True(Tagged<Controls>("Controls").activated);
		Play.Click("PAUSE_CONTINUE", 60);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, Grey());

		Play.Click("AV_BUTTON_2", 60);
		// Help freezes time, so Time.time must stay unchanged across 30 frames. The screen greys
		// to 0.8, the health bar fades out and PAUSED is drawn, and Continue must undo all of
		// these.
		float time = Time.time;
		Engine.Frames(30);
		Assert.Equal(time, Time.time);
		Assert.Equal(0.8f, Grey(), 3);
		Assert.Equal(0, HUD.instance.healthBar.alpha);
		Assert.True(Play.Drew("PAUSED"));

		Play.Click("PAUSE_CONTINUE", 60);
		Assert.Equal(1, Time.timeScale);
		Assert.True(Time.time > time);
		Assert.Equal(0, Grey());
		Assert.Equal(1, HUD.instance.healthBar.alpha);
		Assert.False(Play.Drew("PAUSED"));
	}

	[Fact]
	public void M6_KeyHTogglesTheControls() {
		Level();
		Play.Click("PAUSE_CONTINUE", 60);
		// H shows the controls with time stopped, and a second H hides them and resumes time.
		Play.Press(KeyCode.H, 60);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Play.Drew("Move"));
		Play.Press(KeyCode.H, 60);
		Assert.Equal(1, Time.timeScale);
		Assert.False(Play.Drew("Move"));
	}

	// Played from the first scene: the selection screen hides the controls, the level shows them again, also on the way back.
	[Fact]
	public void M6_TheControlsShowAtEachLevelStart_AfterTheMenus_AndAfterQuittingToThem() {
		Start();
		Application.LoadLevel("_IntroScreen");
		Engine.Frames(60);
		Play.Click("INTRO_BUTTON", 60);
		Assert.False(Play.Drew("Move"));
		// Enters the level twice, the second time after quitting back to the selection screen, and
		// expects the controls shown with time stopped on each entry.
		for (int way = 0; way < 2; way++) {
			Play.Click("SELECTION_START", 120);
			Assert.Equal("Level_1", Application.loadedLevelName);
			Assert.True(Tagged<Controls>("Controls").activated);
			Assert.True(Play.Drew("Move"));
			Assert.Equal(0, Time.timeScale);
			Play.Click("PAUSE_CONTINUE", 60);
			Play.Click("AV_BUTTON_3", 60);
			Play.Click("DIALOG_QUIT", 120);
			Assert.Equal("_SelectionScreen", Application.loadedLevelName);
			Assert.False(Play.Drew("Move"));
		}
	}

	[Fact]
	public void M7_QuitDialog_ContinueClosesIt_QuitLoadsTheSelectionScreen() {
		Level();
		Play.Click("PAUSE_CONTINUE", 60);
		// The quit dialog stops time and shows its warning. Continue must close it and resume, and
		// Quit must load the selection screen at time scale 1.
		Play.Click("AV_BUTTON_3", 200);
		DialogWriter dialog = Tagged<DialogWriter>("Dialog");
		Assert.Equal(DialogWriter.GrampsMode.quit, dialog.mode);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Play.Drew("Leaving already? Your progress in this level will be lost."));

		Play.Click("DIALOG_CONTINUE", 60);
		Assert.False(dialog.activated);
		Assert.Equal(1, Time.timeScale);

		Play.Click("AV_BUTTON_3", 60);
		Play.Click("DIALOG_QUIT", 60);
		Assert.Equal("_SelectionScreen", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void M8_Hint_TypesWhileTimeIsFrozen_IsRememberedAcrossARestart_KeyOShowsItAgain() {
		Restart.WithPrefsFile(file => {
			// The hint trigger sits at x 3, and Play.WalkUntil walks until the dialog opens in
			// hints mode with time stopped.
			Level(() => Hint("tip_jump", 3));
			Play.Click("PAUSE_CONTINUE", 30);
			DialogWriter dialog = Tagged<DialogWriter>("Dialog");
			Play.WalkUntil(1, () => dialog.activated);
			Assert.Equal(DialogWriter.GrampsMode.hints, dialog.mode);
			Assert.Equal(0, Time.timeScale);
			float time = Time.time;
			Engine.Frames(25);
			// After 25 frames some drawn text must be a non-empty, shorter prefix of the hint,
			// showing it being typed out. The full text and close button follow, with Time.time
			// frozen throughout.
			Assert.Contains(Engine.drawn, d => d.text != null && d.text.Length > 0 && d.text != "tip_jump" && "tip_jump".StartsWith(d.text));
			Engine.Frames(30);
			Assert.True(Play.Drew("tip_jump"));
			Assert.True(Play.Drew("hint_close"));
			Assert.Equal(time, Time.time);
			Play.Click("DIALOG_BUTTON", 60);
			Assert.False(dialog.activated);
			Assert.Equal(1, Time.timeScale);
			// Closing records the tip as seen, so after the next restart its trigger is inactive
			// until O resets the tip.
			Assert.False(GameSettings.ShouldShowTip("tip_jump"));

			DialogPoint hint = null;
			Level(() => hint = Hint("tip_jump", 3));
			Assert.False(hint.gameObject.activeSelf);
			Play.Press(KeyCode.O);
			Assert.True(hint.gameObject.activeSelf);
			Assert.True(GameSettings.ShouldShowTip("tip_jump"));
		});
	}

	[Fact]
	public void M8_AHintClosesOnItsKey_AndTheQuitDialogAfterItShowsTheQuitText() {
		Level(() => Hint("tip_block", 3));
		Play.Click("PAUSE_CONTINUE", 30);
		DialogWriter dialog = Tagged<DialogWriter>("Dialog");
		Play.WalkUntil(1, () => dialog.activated);
		Engine.Frames(80);
		// Return must close the hint and resume time.
		Play.Press(KeyCode.Return, 60);
		Assert.False(dialog.activated);
		Assert.Equal(1, Time.timeScale);

		Play.Click("AV_BUTTON_3", 200);
		// The later quit dialog must show its own text and Quit button, not the hint's.
		Assert.Equal(DialogWriter.GrampsMode.quit, dialog.mode);
		Assert.True(Play.Drew("Leaving already? Your progress in this level will be lost."));
		Assert.True(Play.Drew("Quit"));
	}

	[Fact]
	public void M9_Victory_ShowsTheScoreWithTimeBonusAndStats_SubmitsThatTotal_UnlocksTheNextLevel_MainMenuReturns() {
		Start();
		// A new Guid makes the leaderboard id unique, so the submitted total is expected in row 0.
		Unity3dProxy.gameIdToLoad = "m9-" + Guid.NewGuid();
		Application.LoadLevel("_SelectionScreen");
		Engine.Frames(60);
		Play.Click("SELECTION_START", 120);
		Scoring.instance.score = 1000;
		Game.ForceVictory();
		Engine.Frames(60);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Play.Drew("MISSION COMPLETED"));
		Engine.Frames(250);
		float bonus = Scoring.instance.timeBonus;
		// The time bonus must fall between 2400 and 2500, and both the displayed score and the
		// submitted row must hold floor(1000 + bonus).
		Assert.InRange(bonus, 2400, 2500);
		Assert.True(Play.Drew("SCORE: " + Mathf.Floor(1000 + bonus)));
		Assert.True(Play.Drew("KILLS:"));
		Assert.True(Play.Drew("TIME:"));
		// A victory counts one game for level 1.
		Assert.Equal(1, GameSettings.GetGamesForLevel("1"));
		Play.Click("RESULT_SUBMIT", 120);
		Assert.Equal("" + Mathf.Floor(1000 + bonus), Score(0));

		Play.Click("RESULT_MAIN", 60);
		Assert.Equal("_SelectionScreen", Application.loadedLevelName);
		Engine.Frames(30);
		// Back on the selection screen, the second level, at index 1, must be available.
		Assert.True(((LevelSelection)UnityEngine.Object.FindObjectOfType(typeof(LevelSelection))).levels[1].available);
	}

	[Fact]
	public void M9_GameOver_ShowsFailedWithoutBonus_CountsNoGame() {
		Level();
		Play.Click("PAUSE_CONTINUE", 30);
		GameOver(500);
		Assert.Equal(Game.State.GameOver, Game.state);
		Assert.True(Play.Drew("MISSION FAILED"));
		Assert.True(Play.Drew("SCORE: 500"));
		// A game over must show the plain score with no bonus and count no game for the level.
		Assert.Equal(0, GameSettings.GetGamesForLevel("1"));
	}

	[Fact]
	public void M10_TwoSubmittedScores_AreRankedBestFirstOnTheLeaderboard() {
		string board = "m10-" + Guid.NewGuid();
		foreach (uint score in new uint[] { 300, 900 }) {
			Level();
			// The board id is set on each pass after Level, so both scores go to one board. 900
			// must rank above 300, with ranks 1 and 2.
			Unity3dProxy.gameIdToLoad = board;
			Play.Click("PAUSE_CONTINUE", 30);
			GameOver(score);
			Play.Click("RESULT_SUBMIT", 120);
			Assert.True(Play.Drew("SCORE SUBMITTED"));
		}
		Assert.Equal("900", Score(0));
		Assert.Equal("300", Score(1));
		Assert.Equal(new[] { 1, 2 }, Tagged<Highscores>("Highscores").results.Select(r => r.rank));
	}

	[Fact]
	public void M10_DataThePageCannotHaveSent_LeavesAnEmptyList() {
		Level();
		Highscores scores = Tagged<Highscores>("Highscores");
		// Text that is not a highscore table must leave the results empty and log a parse warning.
		GameObject.Find("Unity3dProxy").SendMessage("onLoadHighScores", "server down");
		Assert.Empty(scores.results);
		Assert.Contains(Engine.log, l => l.StartsWith("Warning: Error while parsing highscore table"));
	}

	// The getter is the one Support's static initialiser creates as the player loads.
	[Fact]
	public void M10_ThePageStartParameters_ReachTheParameterGetter() {
		Start();
		ParameterGetter p = (ParameterGetter)UnityEngine.Object.FindObjectOfType(typeof(ParameterGetter));
		// After Start the getter must be ready and hold the page's gameId and userName.
		Assert.True(p.ready);
		Assert.Equal(Page.gameId, p.parameters["gameId"]);
		Assert.Equal(Page.userName, p.parameters["userName"]);
	}

	[Fact]
	public void M14_ATamperedPrefsFile_IsIgnoredAfterARestart() {
		Restart.WithPrefsFile(file => {
			Level();
			Play.Click("PAUSE_CONTINUE", 30);
			Play.Click("AV_BUTTON_0");
			Assert.Equal(GameSettings.AudioMode.off, GameSettings.audioMode);
			// In the prefs file the separator | is URL-encoded as %7C. Inserting a _lvl_1 entry
			// with count 5 without a matching hash must make the restart drop the saved data, so
			// audio is back on and the games count is 0.
			File.WriteAllText(file, File.ReadAllText(file).Replace("_audio%7C1%7C", "_audio%7C1%7C_lvl_1%7C5%7C"));
			Level();
			Assert.Equal(GameSettings.AudioMode.on, GameSettings.audioMode);
			Assert.Equal(0, GameSettings.GetGamesForLevel("1"));
		});
	}
}
