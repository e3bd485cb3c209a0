/*
 * Runs the example's menu scenes through the Engine harness, clicking elements by id and checking
 * what was drawn, played and loaded. Start resets the game, registers the scenes, loads one and
 * steps a frame. Levels builds on Start: it swaps the selection screen's levels for the given
 * LevelInfo objects and adds thumbnail and lock elements for each, so tests can drive the
 * unlocking rules with their own levels.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// M1-M4, M15: the start, the intro, level and character selection, menu focus and clicks, layout and text, run in the example's scenes.
public class MenuJobTests {
	static void Start(string scene) {
		Restart.Game();
		Scenes.Register();
		Application.LoadLevel(scene);
		// One frame lets the newly loaded scene's objects exist before tests look them up.
		Engine.Frame();
	}

	/// <summary>
	/// Enumerable.Last returns the latest matching draw and throws if the texture was never drawn.
	/// </summary>
	static Engine.Drawn Drawn(string texture) { return Engine.drawn.Last(d => d.texture == texture); }

	/// <summary>
	/// GameObject.Find returns null for an unknown name, so a missing object throws here.
	/// </summary>
	static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	[Fact]
	public void M1_FirstSceneShowsItsProgressAndControls_ThenTheIntro_WhoseClickReachesTheSelectionScreen() {
		Start("_LoadingScreen");
		bool full = false, controls = false;
		// Loops until the loading screen hands over or 300 frames pass. full and controls record
		// whether "100%" and "Move" were drawn on any frame.
		for (int i = 0; i < 300 && Application.loadedLevelName == "_LoadingScreen"; i++) {
			Engine.Frame();
			full |= Play.Drew("100%");
			controls |= Play.Drew("Move");
		}
		Assert.True(full);
		Assert.True(controls);
		Assert.Equal("_IntroScreen", Application.loadedLevelName);
		Engine.Frames(60);
		Assert.True(Play.Playing("music_intro"));
		Assert.Contains(Engine.drawn, d => d.texture == "intro_bg");
		Play.Click("INTRO_BUTTON", 60);
		Assert.Equal("_SelectionScreen", Application.loadedLevelName);
	}

	[Fact]
	public void M2_StartLoadsTheChosenLevelWithTheChosenCharacter() {
		Start("_SelectionScreen");
		Engine.Frames(60);
		Play.Click("LEVEL_1_THUMB");
		Play.Click("CHARACTER_2");
		Assert.Contains(Engine.drawn, d => d.texture == "owen_large");
		Play.Click("SELECTION_START", 90);
		Assert.Equal("Level_1", Application.loadedLevelName);
		Assert.Equal("Owen(Clone)", GameObject.FindWithTag("Char").name);
	}

	// The selection screen with its levels swapped for these before it starts, each with its thumbnail element.
	static LevelSelection Levels(params LevelInfo[] levels) {
		Start("_SelectionScreen");
		foreach (LevelInfo l in levels) {
			l.preview = l.thumbnailNormal = l.thumbnailActive = Scenes.Tex("level_" + l.id);
			foreach (string s in new[] { "_THUMB", "_LOCK" }) {
				Element2D e = new GameObject("Element2D").AddComponent<Element2D>();
				e._identifier = "LEVEL_" + l.id + s;
				// The elements sit side by side, 120 apart from x 40: level 1 at 40 and level 3 at
				// 280. The thumb and the lock share one rect.
				e._rect = new Rect(40 + (l.id - 1) * 120, 450, 110, 80);
			}
		}
		LevelSelection ls = Find<LevelSelection>("LevelSelection");
		ls.levels = levels;
		return ls;
	}

	[Fact]
	public void M2_ALevelIsUnlockedWhenFirstForcedOrAfterTheCompletedPreviousWhenReleased_ALockedOneCantBePicked() {
		LevelSelection ls = Levels(new LevelInfo { id = 1 }, new LevelInfo { id = 2, forceUnlock = true }, new LevelInfo { id = 3 },
			new LevelInfo { id = 4, released = false }, new LevelInfo { id = 5 });
		// Games are recorded for levels 2 and 3. Level 3 thus follows a completed level, and so
		// would level 4, so only released false keeps 4 locked. Level 5's previous level, 4, has
		// none.
		GameSettings.AddGameForLevel("2");
		GameSettings.AddGameForLevel("3");
		Engine.Frames(60);
		Assert.Equal(new[] { true, true, true, false, false }, ls.levels.Select(l => l.available));
		Assert.Equal(2, Engine.drawn.Count(d => d.texture == "lock"));
		Play.Click("LEVEL_3_THUMB");
		Assert.Equal(3, LevelSelection.selectedLevel.id);
		Play.Click("LEVEL_5_THUMB");
		// Clicking the locked level 5 leaves level 3 selected.
		Assert.Equal(3, LevelSelection.selectedLevel.id);
	}

	[Fact]
	public void M2_CharactersAreLimitedToTheLevels_TheSelectedOneMovesToTheFirstAllowed() {
		Levels(new LevelInfo { id = 1 }, new LevelInfo { id = 2, forceUnlock = true, availableCharacters = new[] { 3, 2 } });
		Engine.Frames(60);
		Play.Click("LEVEL_1_THUMB");
		Play.Click("CHARACTER_1");
		Assert.Equal(1, CharacterSelection.selectedCharacter.id);
		Play.Click("LEVEL_2_THUMB");
		// Level 2 allows characters 3 and 2, so the selected character 1 moves to 3, the first in
		// the list. Character 1 then draws its lock.
		Assert.Equal(3, CharacterSelection.selectedCharacter.id);
		Assert.Equal(Master2D.Rectangle("CHARACTER_1_LOCK"), Drawn("lock").rect);
		Play.Click("CHARACTER_1");
		Assert.Equal(3, CharacterSelection.selectedCharacter.id);
		Assert.Contains(Engine.drawn, d => d.texture == "amanda_large");
	}

	[Fact]
	public void M2_TurntableSwapsTheModelOfTheChosenCharacter() {
		Start("_SelectionScreen");
		CharacterSelection cs = Find<CharacterSelection>("CharacterSelection");
		GameObject table = new GameObject("Turntable");
		table.transform.parent = cs.transform;
		table.AddComponent<Camera>();
		table.AddComponent<Turntable>();
		foreach (CharacterInfo c in cs.characters) {
			c.turntablePrefab = new GameObject(c.name + "_model");
			c.turntablePrefab.AddComponent<MeshRenderer>();
			Engine.Prefab(c.turntablePrefab);
		}
		Engine.Frames(60);
		// mike_model is the model shown before any character is clicked.
		Assert.NotNull(GameObject.Find("mike_model(Clone)"));
		Play.Click("CHARACTER_3", 60);
		Assert.Null(GameObject.Find("mike_model(Clone)"));
		Assert.NotNull(GameObject.Find("amanda_model(Clone)"));
	}

	[Fact]
	public void M3_KeyboardFocusesTheIntroButtonWithItsHoverSound_AndTheSelectKeyClicksIt() {
		Start("_IntroScreen");
		Engine.Frames(60);
		Assert.False(Play.Playing("buttonhover"));
		Play.Press(KeyCode.DownArrow);
		Assert.True(Find<ButtonManager>("ButtonManager").IsSelected("INTRO_BUTTON"));
		Assert.True(Play.Playing("buttonhover"));
		Play.Press(KeyCode.Return);
		Engine.Frames(60);
		Assert.Equal("_SelectionScreen", Application.loadedLevelName);
	}

	// The loading screen hides two AV buttons, so the bar moves the others to new elements.
	[Fact]
	public void M3_AVButtonsKeepTheirHoverAndClickSoundsAfterTheBarRearranges() {
		Start("_IntroScreen");
		Engine.Frames(60);
		Rect audio = Master2D.Rectangle("AV_BUTTON_0");
		// Engine.Mouse takes y up from the bottom, so this points 10 px inside the element's top
		// left corner.
		Engine.Mouse(audio.x + 10, Screen.height - audio.y - 10, false);
		Engine.Frame();
		Assert.True(Play.Playing("buttonhover"));
		Play.Click("AV_BUTTON_0", 1);
		Assert.True(Play.Playing("buttonclick"));
	}

	[Fact]
	public void M4_At1280x1024TheIntroAndSelectionDrawScaled_AndTheScaledButtonClicks() {
		Restart.Game();
		Engine.Screen(1280, 1024);
		Scenes.Register();
		Application.LoadLevel("_IntroScreen");
		Engine.Frames(60);
		Rect button = Master2D.Rectangle("INTRO_BUTTON");
		// At 1280x1024 the button must leave its 960x600 rect, and START must be drawn in the
		// scaled one.
		Assert.NotEqual(new Rect(380, 420, 200, 60), button);
		Assert.Equal(button, Engine.drawn.Last(d => d.text == "START").rect);
		Play.Click("INTRO_BUTTON", 90);
		Assert.Equal("_SelectionScreen", Application.loadedLevelName);
		// The portrait is drawn from its Element2D directly, not looked up by id.
		Rect portrait = Master2D.Rectangle("CHARACTER_PORTRAIT");
		Assert.NotEqual(new Rect(560, 90, 300, 270), portrait);
		Assert.Equal(portrait, Drawn("mike_large").rect);
	}

	[Fact]
	public void M15_ScreensShowTheShippedStrings_UpperCaseOnScreens_AsWrittenInTheControls() {
		Start("_LoadingScreen");
		Engine.Frames(40);
		// The loading screen draws LOADING in upper case but the control names as written. The
		// selection screen draws its titles in upper case.
		Assert.True(Play.Drew("LOADING"));
		Assert.True(Play.Drew("Move"));
		Assert.True(Play.Drew("Weapon"));
		Application.LoadLevel("_SelectionScreen");
		Engine.Frames(60);
		Assert.True(Play.Drew("SELECT LEVEL"));
		Assert.True(Play.Drew("FIGHT YOUR WAY THROUGH THE GOONS."));
	}
}
