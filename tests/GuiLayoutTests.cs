using System.Collections.Generic;
using UnityEngine;
using Xunit;

// M3, M4, M11, M12: the GUI framework (Master2D, Element2D, ButtonManager, HUDIcon, TextGenerator, the camera image effects).
public class GuiLayoutTests {
	// An element laid out for the 960x600 screen the reset engine has, as a scene authors it.
	static Element2D El(string id, float x, float y, float w, float h) {
		// The identifier is the key Master2D.Rectangle looks the element up by; the rect is in the
		// 960x600 space the scene is authored in.
		Element2D e = new GameObject("Element2D (" + id + ")").AddComponent<Element2D>();
		e._identifier = id;
		e._rect = new Rect(x, y, w, h);
		return e;
	}

	// Engine.Mouse takes y up from the bottom; the GUI's y runs down from the top.
	static void Mouse(float guiX, float guiY, bool held) { Engine.Mouse(guiX, Screen.height - guiY, held); }

	static ButtonManager Buttons(params string[] ids) {
		ButtonManager bm = new GameObject("ButtonManager").AddComponent<ButtonManager>();
		// Return is the only select key, which M3_SelectKey_ClicksTheSelectedButton clicks with.
		bm.selectKeys = new List<KeyCode> { KeyCode.Return };
		foreach (string id in ids) bm.SubscribeButton(id);
		return bm;
	}

	// M4
	[Fact]
	public void M4_RectAuthoredAt960x600_LandsScaledAt1920x1200() {
		Restart.Game();
		Element2D e = El("M4_TITLE", 100, 100, 100, 100);
		e.aspectSettings.aspect.scalePercentage = 0.5f;
		Engine.Screen(1920, 1200);
		// The anchor (the centre) moves with the screen to (300,300); the size grows by (1+0.5)^log2(2) = 1.5 around it.
		Assert.Equal(new Rect(225, 225, 150, 150), Master2D.Rectangle("M4_TITLE"));
	}

	[Fact]
	public void M4_TableCell_IsItsColumnAndRowOfTheElement() {
		Restart.Game();
		Element2D e = El("M4_TABLE", 100, 100, 300, 200);
		e.tableSettings.columns = 3;
		e.tableSettings.rows = 4;
		// The arguments are column, then row. A 300x200 rect in 3 columns and 4 rows has 100x50
		// cells, so column 2, row 1 is at x = 100+2*100 = 300 and y = 100+1*50 = 150.
		Assert.Equal(new Rect(300, 150, 100, 50), Master2D.Rectangle("M4_TABLE", 2, 1));
		// A row spans the full width, and row 3 starts at y = 100+3*50 = 250.
		Assert.Equal(new Rect(100, 250, 300, 50), Master2D.RectangleRow("M4_TABLE", 3));
	}

	[Fact]
	public void M4_DropShadowedText_IsDrawnTwice_ShadowFirst() {
		Restart.Game();
		El("M4_BUTTON", 200, 500, 160, 40);
		GUIStyle style = new GUIStyle();
		style.normal.textColor = Color.yellow;
		// The offset (2,2) moves the shadow right and down in GUI coordinates: 200+2 and 500+2.
		Master2D.TextWithDropShadow("M4_BUTTON", "Continue", style, Color.black, new Vector2(2, 2));
		Assert.Equal(2, Engine.drawn.Count);
		// The shadow comes first so the text lies on top of it.
		Engine.Drawn shadow = Engine.drawn[0], text = Engine.drawn[1];
		Assert.Equal(new Rect(202, 502, 160, 40), shadow.rect);
		Assert.Equal(Color.black, shadow.color);
		Assert.Equal(new Rect(200, 500, 160, 40), text.rect);
		// The draw tint is white for the text and black for the shadow; the yellow reaches the
		// text only through the style's textColor.
		Assert.Equal(Color.white, text.color);
		Assert.Equal(Color.yellow, text.textColor);
		Assert.Equal("Continue", shadow.text);
		Assert.Equal("Continue", text.text);
	}

	// M3
	[Fact]
	public void M3_MouseOverButton_SelectsIt_AndAClickIsReportedOnce() {
		Restart.Game();
		El("M3_START", 100, 100, 200, 50);
		El("M3_QUIT", 100, 300, 200, 50);
		ButtonManager bm = Buttons("M3_START", "M3_QUIT");
		// GUI (150,320) lies inside M3_QUIT (x 100..300, y 300..350) and outside M3_START, so
		// hovering selects M3_QUIT without clicking it.
		Mouse(150, 320, false);
		Engine.Frame();
		Assert.True(bm.IsSelected("M3_QUIT"));
		Assert.False(bm.IsSelected("M3_START"));
		int clicks = 0;
		// Held for two frames and then released, this still counts as one click, reported on a
		// single frame.
		bool[] held = { true, true, false, false, false };
		foreach (bool h in held) {
			Mouse(150, 320, h);
			Engine.Frame();
			if (bm.WasClicked("M3_QUIT")) clicks++;
			Assert.False(bm.WasClicked("M3_START"));
		}
		Assert.Equal(1, clicks);
	}

	[Fact]
	public void M3_ArrowKeys_MoveTheFocus() {
		Restart.Game();
		El("M3_TOP", 380, 100, 200, 50);
		El("M3_BOTTOM", 380, 400, 200, 50);
		ButtonManager bm = Buttons("M3_TOP", "M3_BOTTOM");
		Engine.Frame();
		// No button starts out selected.
		Assert.False(bm.IsSelected("M3_TOP") || bm.IsSelected("M3_BOTTOM"));
		Play.Hold(KeyCode.DownArrow, 3);
		Assert.True(bm.IsSelected("M3_BOTTOM"));
		Play.Press(KeyCode.UpArrow);
		Assert.True(bm.IsSelected("M3_TOP"));
	}

	[Fact]
	public void M3_SelectKey_ClicksTheSelectedButton() {
		Restart.Game();
		El("M3_OK", 100, 100, 200, 50);
		ButtonManager bm = Buttons("M3_OK");
		// Hovering selects M3_OK first, so Return has a selected button to click.
		Mouse(150, 120, false);
		Engine.Frame();
		int clicks = 0;
		// Return is held for two frames and gives one click, and the button stays selected the
		// whole time.
		bool[] held = { true, true, false, false };
		foreach (bool h in held) {
			Engine.Key(KeyCode.Return, h);
			Engine.Frame();
			Assert.True(bm.IsSelected("M3_OK"));
			if (bm.WasClicked("M3_OK")) clicks++;
		}
		Assert.Equal(1, clicks);
	}

	// M11: HUDIcon shows sprite-sheet frames through TextureMapper; the digits sheet is 4x4, frame 15 blank.
	[Fact]
	public void TextureMapper_DigitFrames_SetTheIconsUVs() {
		Restart.Game();
		HUDIcon[] digits = new HUDIcon[2];
		for (int i = 0; i < 2; i++) {
			GameObject g = new GameObject("Score" + i);
			// The object is inactive while the sheet size is set, so the component's Awake on
			// activation sees 4x4 and not the defaults.
			g.SetActive(false);
			digits[i] = g.AddComponent<HUDIcon>();
			digits[i].horizontalCount = digits[i].verticalCount = 4;
			g.SetActive(true);
		}
		// The number 7 fills two icons: the first shows frame 7, the second the blank frame 15.
		HUDIcon.WriteDigits(digits, 7);
		// uv[2] is the quad's lower left corner: the frame's offset.
		Vector2[] seven = digits[0].GetComponent<MeshFilter>().mesh.uv, blank = digits[1].GetComponent<MeshFilter>().mesh.uv;
		// Frames run left to right from the top row, 0.25 each way. Frame 7 is column 3, row 1,
		// giving offset (0.75, 1-2*0.25 = 0.5). Frame 15 is column 3, row 3, giving (0.75, 0).
		Assert.Equal(new Vector2(0.75f, 0.5f), seven[2]);
		Assert.Equal(new Vector2(1f, 0.75f), seven[0]);
		Assert.Equal(new Vector2(0.75f, 0f), blank[2]);
	}

	// M11: icons sharing a texture and a blend but not their sorting each render in their own queue.
	[Fact]
	public void M11_IconsSharingATexture_KeepTheirOwnSorting() {
		Restart.Game();
		Texture2D tex = new Texture2D(4, 4);
		HUDIcon overlay = new GameObject("Overlay").AddComponent<HUDIcon>(), background = new GameObject("Background").AddComponent<HUDIcon>();
		background.sorting = HUDIcon.Sorting.background;
		overlay.texture = background.texture = tex;
		Assert.NotSame(overlay.renderer.sharedMaterial, background.renderer.sharedMaterial);
		// The same blend, sorting and texture give back the very material the icon holds.
		Assert.Same(HUDIcon.GetMaterial(HUDIcon.BlendType.normal, HUDIcon.Sorting.background, tex), background.renderer.sharedMaterial);
	}

	// M11: a bottom cutoff moves the icon down by that share of its own height; back at the full rectangle it shows the whole frame.
	[Fact]
	public void M11_IconCutoff_GoesByTheIconsHeight_AndUndoes() {
		Restart.Game();
		GameObject hud = new GameObject("HUDCamera");
		Camera cam = hud.AddComponent<Camera>();
		HUDIcon icon = new GameObject("Bar").AddComponent<HUDIcon>();
		icon.layer = hud.AddComponent<HUDIconLayer>();
		icon.texture = new Texture2D(4, 4);
		icon.rect = new Rect(100, 100, 200, 100);
		icon.cutoffSettings.bottom = 0.5f;
		icon.UpdatePosition();
		// Its top edge 50 px below the rect's (150 from the screen's top), 100 px high: the centre 200 from the top.
		Vector3 centre = cam.ScreenToWorldPoint(new Vector3(200, Screen.height - 200, cam.nearClipPlane + 1.1f));
		Assert.True((icon.transform.position - centre).magnitude < 0.001f, icon.transform.position + " is not at " + centre);
		// Half is cut from the bottom, so the UVs' lower edge rises from 0 to 0.5.
		Assert.Equal(0.5f, icon.GetComponent<MeshFilter>().mesh.uv[2].y);
		icon.cutoffSettings.bottom = 0;
		// With the cutoff back at 0, the UVs return to the full frame.
		icon.UpdatePosition();
		Assert.Equal(0f, icon.GetComponent<MeshFilter>().mesh.uv[2].y);
	}

	static TextGenerator TextGen(int dropShadowCount) {
		GameObject g = new GameObject("TextGenerator");
		// The object stays inactive while font, offsets and shadow count are set, so setup on
		// activation reads them.
		g.SetActive(false);
		TextGenerator tg = g.AddComponent<TextGenerator>();
		tg.font = new Font("commerce");
		tg.offsets = new Vector2[0];
		tg.dropShadowCount = dropShadowCount;
		g.SetActive(true);
		return tg;
	}

	// M11: the HUD's titles: a texture for each look of a text (size, colours), read from the text's part of the render texture.
	[Fact]
	public void M11_TextGenerator_MakesATextureForEachLook() {
		Restart.Game();
		TextGenerator tg = TextGen(8);
		Texture2D small = tg.GetText("Score", 22);
		// The same text at the same size gives back the same texture, while a new size or colour
		// makes another.
		Assert.Same(small, tg.GetText("Score", 22));
		Assert.True(tg.GetText("Score", 44).height > small.height);
		Assert.NotSame(small, tg.GetText("Score", 22, Color.red));
		// Reading the text's part of the render texture must log no error.
		Assert.DoesNotContain(Engine.log, l => l.StartsWith("Error"));
	}

	// M11: the shadows hang right and below the text, which stays at the top left; offsets beyond the shadows there are go unused.
	[Fact]
	public void M11_TextGenerator_ShadowOffsets_KeepTheTextAtTheTopLeft() {
		Restart.Game();
		TextGenerator tg = TextGen(2);
		// Three offsets are passed for two shadows, so the third goes unused.
		Assert.NotNull(tg.GetText("Weapon", 22, new Vector2(2, -2), new Vector2(3, -3), new Vector2(4, -4)));
		// The main text keeps no offset; the shadows are child GUITexts, taking the offsets in
		// order.
		Assert.Equal(Vector2.zero, tg.GetComponent<GUIText>().pixelOffset);
		Assert.Equal(new Vector2(2, -2), tg.transform.GetChild(0).GetComponent<GUIText>().pixelOffset);
		Assert.Equal(new Vector2(3, -3), tg.transform.GetChild(1).GetComponent<GUIText>().pixelOffset);
	}

	// M12: the pause fades grey and vignette in while time stands still.
	[Fact]
	public void M12_CamEffectFade_ReachesItsTargetAfterItsTime_InRealTime() {
		Restart.Game();
		GameObject cam = new GameObject("Main Camera");
		GrayscaleMapEffect grey = cam.AddComponent<GrayscaleMapEffect>();
		MappedVignetting vignette = cam.AddComponent<MappedVignetting>();
		SupahNinjasCamEffect fx = cam.AddComponent<SupahNinjasCamEffect>();
		fx.vignetteEffect = vignette;
		Texture2D vignetteTex = new Texture2D(4, 4) { name = "vignette" }, ramp = new Texture2D(4, 4) { name = "colorramp" };
		// Time is stopped as in the pause, so the fade has to run on unscaled time or it would
		// never move.
		Time.timeScale = 0;
		fx.SetEffect(vignetteTex, 0.8f, ramp, Color.red, Color.blue, 1f, 0.5f);
		Engine.Frames(15);
		// The midway checks use wide ranges, so the easing curve can change without breaking them.
		Assert.InRange(vignette.strength, 0.2f, 0.6f);
		Assert.InRange(grey.strength, 0.25f, 0.75f);
		Engine.Frames(16);
		Assert.Equal(0.8f, vignette.strength);
		Assert.Equal(1f, grey.strength);
		Assert.Equal(Color.red, grey.whiteColor);
		Assert.Equal(Color.blue, grey.blackColor);
		Assert.Same(vignetteTex, vignette.vignettingTexture);
		Assert.Same(ramp, grey.textureRamp);
	}
}
