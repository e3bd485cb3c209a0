/*
 * Builds every scene in code: Register gives Engine one builder per scene name, and each builder
 * creates GameObjects, adds components and fills their fields. Small helpers (Obj, Child, El,
 * Icon, Tex, Mat, Anim) keep the builders short. Templates made with Prefab are cached in static
 * fields, and so are the textures from Tex. Because those caches outlive a single level load,
 * later loads reuse them. A cache is rebuilt only when its Unity object has been destroyed.
 * Register must run before the first scene is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The scenes of the web build, built in code with the objects the game's code looks up in them, and blank placeholder art.
public static class Scenes {
	/// <summary>
	/// The virtual screen in pixels. Every Element2D rect below is laid out in it, and Program
	/// flips click heights against H.
	/// </summary>
	public const int W = 960, H = 600;
	/// <summary>
	/// Textures by name, so one name always gives the same instance while it lives. Tex re-creates
	/// an entry whose texture compares equal to null.
	/// </summary>
	static readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Cached templates, tested with Unity's object truth so that a destroyed one counts as
	/// missing.
	/// </summary>
	static GameObject mike, goon, shuriken;
	/// <summary>
	/// Built together with mike and rebuilt with it; see Characters.
	/// </summary>
	static CharacterInfo[] characters;

	public static void Register() {
		// The engine wakes a scene's objects in the order they were made, once the build has set their fields.
		Engine.AddScene("_LoadingScreen", Loading);
		Engine.AddScene("_Init", Init);
		Engine.AddScene("_IntroScreen", Intro);
		Engine.AddScene("_SelectionScreen", Selection);
		// Both level names share one builder; the flag picks the traffic layout and spawn height.
		Engine.AddScene("Level_Traffic", () => Level(true));
		Engine.AddScene("Level_1", () => Level(false));
	}

	/// <summary>
	/// Makes a root object; a null tag keeps the default tag.
	/// </summary>
	static GameObject Obj(string name, string tag, params Type[] comps) { return Add(new GameObject(name), tag, comps); }

	/// <summary>
	/// Children never get a tag here; callers that need one set it afterwards.
	/// </summary>
	static GameObject Child(GameObject parent, string name, params Type[] comps) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent.transform;
		return Add(g, null, comps);
	}

	/// <summary>
	/// Components are added in the order given, on an object that is already active unless Prefab
	/// turned it off first.
	/// </summary>
	static GameObject Add(GameObject g, string tag, Type[] comps) {
		if (tag != null) g.tag = tag;
		foreach (Type t in comps) g.AddComponent(t);
		return g;
	}

	static T C<T>(GameObject g) where T : Component { return g.GetComponent<T>(); }

	/// <summary>
	/// Sets the world position, not the local one, and returns g for chaining. Called on a child,
	/// the numbers are therefore world coordinates.
	/// </summary>
	static GameObject At(GameObject g, float x, float y, float z) { g.transform.position = new Vector3(x, y, z); return g; }

	// A prefab template: built inactive, kept across level loads, never woken itself.
	static GameObject Prefab(string name, string tag, params Type[] comps) {
		GameObject g = new GameObject(name);
		g.SetActive(false);
		return Engine.Prefab(Add(g, tag, comps));
	}

	public static Texture2D Tex(string name) {
		Texture2D t;
		// A blank 64×64 texture named after its key. Two Tex("lock") calls in one scene share one
		// texture.
		if (!textures.TryGetValue(name, out t) || t == null) textures[name] = t = new Texture2D(64, 64) { name = name };
		return t;
	}

	/// <summary>
	/// Each listed float property is set to 0, as "_AlphaCut" is for the progress and health bars.
	/// </summary>
	static Material Mat(string name, params string[] floats) {
		Material m = new Material(Shader.Find(name)) { name = name };
		foreach (string f in floats) m.SetFloat(f, 0);
		return m;
	}

	/// <summary>
	/// Registers a named screen rectangle as a child of the GUI object. Columns and rows default to
	/// 0 and are set only for table-like elements. With an image the style is texture; without one
	/// it is label, and its content holds no image.
	/// </summary>
	static Element2D El(GameObject parent, string id, float x, float y, float w, float h, int columns = 0, int rows = 0, Texture image = null) {
		Element2D e = Child(parent, "Element2D (" + id + ")", typeof(Element2D)).GetComponent<Element2D>();
		e._identifier = id;
		e._rect = new Rect(x, y, w, h);
		e.screenWidth = W;
		e.screenHeight = H;
		e.tableSettings.columns = columns;
		e.tableSettings.rows = rows;
		e.style = image != null ? StyleType.texture : StyleType.label;
		e.content = new GUIContent(image);
		return e;
	}

	static CamShaderSettings Shade(float vignette, float grey) {
		// The vignette and grey amounts are passed straight through with the shared vignette
		// texture and fixed white and black colours.
		return new CamShaderSettings(Tex("vignette"), vignette, Color.white, Color.black, grey);
	}

	static GameObject MainCamera(GameObject parent) {
		// With no parent the camera is a tagged root. Under a rig, Child adds no tag, so the tag
		// is set again on the next line.
		GameObject cam = parent == null ? Obj("Main Camera", "MainCamera") : Child(parent, "Main Camera");
		cam.tag = "MainCamera";
		// Add appends the camera and its effects to the object already made.
		Add(cam, null, new[] { typeof(Camera), typeof(GrayscaleMapEffect), typeof(MappedVignetting), typeof(SupahNinjasCamEffect) });
		At(cam, 0, 1.5f, -10);
		SupahNinjasCamEffect fx = C<SupahNinjasCamEffect>(cam);
		// The effect drives the MappedVignetting on the same object.
		fx.vignetteEffect = C<MappedVignetting>(cam);
		fx.defaultVignetteTexture = Tex("vignette");
		fx.defaultColorCorrectionTexture = Tex("colorramp");
		return cam;
	}

	static HUDIcon Icon(GameObject parent, string name, string element, Texture2D tex, int column = 0, int frames = 1, Material mat = null) {
		HUDIcon i = Child(parent, name, typeof(HUDIcon)).GetComponent<HUDIcon>();
		i.element2DName = element;
		i.column = column;
		i._texture = tex;
		i.overrideMaterial = mat;
		// Both counts take one value: one frame for plain icons, four for the digit strips.
		i.horizontalCount = i.verticalCount = frames;
		return i;
	}

	static void Loading() {
		Obj("CheckForInit", null, typeof(CheckForInit));
		MainCamera(null);
		GameObject gui = Obj("GUI", null);
		El(gui, "LOADING_BG", 0, 0, W, H);
		El(gui, "LOADING_BAR", 280, 290, 400, 30);
		El(gui, "LOADING_TEXT", 380, 230, 200, 40);
		El(gui, "LOADING_PERCENTAGE", 380, 330, 200, 40);
		GameObject go = Obj("LoadingScreen", null, typeof(LoadingScreen));
		LoadingScreen ls = C<LoadingScreen>(go);
		// The progress bar draws through its own material into the LOADING_BAR rect.
		ls.progressBar = Icon(go, "ProgressBar", "LOADING_BAR", Tex("progressbar"), 0, 1, Mat("progressbar", "_AlphaCut"));
		ls.shaderSettings = Shade(0.5f, 0.5f);
		ls.textStyle = "text";
		ls.imageElements = new[] { new GUIScreen.GUIImage("LOADING_BG", Tex("loading_bg"), ScaleMode.StretchToFill) };
	}

	/// <summary>
	/// Each name becomes a half-second silent sound-effect clip in Init. At 44100 Hz, that is 22050
	/// mono samples.
	/// </summary>
	static readonly string[] clipNames = {
		"buttonclick", "buttonhover", "mouseover", "mouseclick", "beep", "footStep1", "land", "slide", "respawn", "shock_hit",
		"weaponchange", "noAmmo", "grapple_hit", "grapple_shoot", "shuriken_throw", "specialMove", "GroundPunch_HitGround",
		"nunchuck_hit", "nunchuck_noHit", "stick_hit_ground", "waveCompleted", "motorbike_crash", "jump_mike", "jump_owen", "jump_amanda",
		"block_hit_1", "block_hit_2", "block_hit_3", "stick_hit_1", "stick_hit_2", "stick_hit_3", "stick_swoosh_1", "stick_swoosh_2",
		"stick_swoosh_3", "fist_swoosh_1", "fist_swoosh_2", "fist_swoosh_3", "fist_swoosh_4", "fist_swoosh_5", "fist_swoosh_6", "fist_swoosh_7" };
	/// <summary>
	/// The music tracks become 60-second clips on the music channel (2,646,000 samples each), and
	/// Music gets the same IDs as its track list.
	/// </summary>
	static readonly string[] music = { "music_intro", "music_menu", "music_level" };

	static ManagedClip Clip(string name, string channel, float seconds) {
		return new ManagedClip { name = name, channelName = channel, clip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false, false) };
	}

	static GUIStyle Style(int size, Color color) {
		GUIStyle s = new GUIStyle { fontSize = size };
		s.normal.textColor = color;
		// Every style turns yellow under the mouse.
		s.hover.textColor = Color.yellow;
		return s;
	}

	// The shared objects every scene expects; CheckForInit loads them once, each root keeps itself alive.
	static void Init() {
		Obj("_Init", "_Init", typeof(DontDestroy));
		GameObject gui = Obj("GUI_Init", null, typeof(DontDestroy));
		// Four 44-pixel button slots, 52 pixels apart: x = 740, 792, 844 and 896. All of them sit
		// inside AV_BG, which spans x 720 to 954.
		for (int i = 0; i < 4; i++) El(gui, "AV_BUTTON_" + i, 740 + i * 52, 12, 44, 44);
		El(gui, "AV_BG", 720, 6, 234, 56);
		// A six-by-three table; the six controls below fill columns 0 to 5.
		El(gui, "CONTROLS", 80, 420, 800, 150, 6, 3);

		Obj("HUDCamera", null, typeof(DontDestroy), typeof(Camera), typeof(HUDIconLayer));
		// Return and the keypad Enter both press the selected button.
		C<ButtonManager>(Obj("ButtonManager", "ButtonManager", typeof(DontDestroy), typeof(ButtonManager))).selectKeys = new List<KeyCode> { KeyCode.Return, KeyCode.KeypadEnter };

		ManagedAudio audio = C<ManagedAudio>(Obj("ManagedAudio", null, typeof(DontDestroy), typeof(ManagedAudio)));
		foreach (string n in clipNames) audio.clips.Add(Clip(n, "sfx", 0.5f));
		foreach (string n in music) audio.clips.Add(Clip(n, "music", 60));
		C<Music>(Obj("Music", "Music", typeof(DontDestroy), typeof(Music))).trackIDs = new List<string>(music);

		GUIStyles styles = C<GUIStyles>(Obj("GUIStyles", null, typeof(DontDestroy), typeof(GUIStyles)));
		styles.fonts = new List<FontDefinition> { new FontDefinition { identifier = "commerce", font = new Font("commerce") }, new FontDefinition { identifier = "bank", font = new Font("bank") } };
		styles.defaultStyle = Style(16, Color.white);
		styles.styleDefinitions = new List<GUIStyleDefinition>();
		// Each style name the scenes refer to gets a plain style: size 28 for "title", 18 for
		// every other name.
		foreach (string s in new[] { "text", "title", "button", "description", "thumbnail", "comingsoon", "details", "pause", "dialog_bg", "dialog_title", "dialog_text", "stats_title", "stats_entry", "entry", "text_white_16" })
			styles.styleDefinitions.Add(new GUIStyleDefinition { identifier = s, GUIstyle = Style(s == "title" ? 28 : 18, Color.white) });

		TextGenerator tg = C<TextGenerator>(Obj("TextGenerator", "TextGenerator", typeof(DontDestroy), typeof(TextGenerator)));
		tg.font = new Font("commerce");
		// A layer mask with only bit 4 set (value 16).
		tg.textRenderLayer = 1 << 4;
		tg.offsets = new Vector2[0];

		Obj("Unity3dProxy", null, typeof(DontDestroy), typeof(Unity3dProxy));

		Controls controls = C<Controls>(Obj("Controls", "Controls", typeof(DontDestroy), typeof(Controls)));
		controls.controls = new List<Controls.Control>();
		string[] keys = { "controls_move", "controls_jump", "controls_attack", "controls_block", "controls_weapon", "controls_pause" };
		// The column equals the list index, so "controls_move" goes in column 0 and
		// "controls_pause" in column 5.
		for (int i = 0; i < keys.Length; i++) controls.controls.Add(new Controls.Control { textID = keys[i], icon = Tex("icon_" + keys[i]), column = i });

		GameObject av = Obj("AVButtons", "AVButtons", typeof(DontDestroy), typeof(AVButtons));
		AVButtons bar = C<AVButtons>(av);
		string[] ids = { "audio", "fullscreen", "help", "close" };
		// This array runs parallel to ids: index i gives button type i, element AV_BUTTON_i and
		// the textures "av_" + id. "help" is index 2 and lands at x 844.
		Type[] types = { typeof(AudioButton), typeof(FullscreenButton), typeof(HelpButton), typeof(CloseButton) };
		bar.buttons = new AVButtons.Button[4];
		for (int i = 0; i < 4; i++) {
			HUDIconButton b = (HUDIconButton)Child(av, "AVButton_" + ids[i], types[i]).GetComponent(types[i]);
			b.element2D = "AV_BUTTON_" + i;
			b.clickSound = "buttonclick";
			b.mouseOver = "buttonhover";
			b.icon = Tex("av_" + ids[i]);
			b.mouseOverIcon = Tex("av_" + ids[i] + "_hover");
			b.disabledIcon = Tex("av_" + ids[i] + "_disabled");
			bar.buttons[i] = new AVButtons.Button(ids[i], b);
		}
		((HelpButton)bar.buttons[2].button).toggleWithKey = new[] { KeyCode.H };
		AudioButton ab = (AudioButton)bar.buttons[0].button;
		ab.onIcon = Tex("av_audio_on"); ab.onHover = Tex("av_audio_on_hover"); ab.offIcon = Tex("av_audio_off"); ab.offHover = Tex("av_audio_off_hover");
		FullscreenButton fb = (FullscreenButton)bar.buttons[1].button;
		fb.onIcon = Tex("av_fullscreen_on"); fb.onHover = Tex("av_fullscreen_on_hover"); fb.offIcon = Tex("av_fullscreen_off"); fb.offHover = Tex("av_fullscreen_off_hover");
		bar.backgroundBar = Icon(av, "AVBackground", "AV_BG", Tex("av_bg"));
	}

	static void Intro() {
		Obj("CheckForInit", null, typeof(CheckForInit));
		MainCamera(null);
		GameObject gui = Obj("GUI", null);
		El(gui, "INTRO_BG", 0, 0, W, H);
		El(gui, "INTRO_LOGO", 280, 60, 400, 200);
		El(gui, "INTRO_BUTTON", 380, 420, 200, 60);
		IntroScreen intro = C<IntroScreen>(Obj("IntroScreen", null, typeof(IntroScreen)));
		intro.buttonText = "start";
		intro.buttonElement = "INTRO_BUTTON";
		intro.buttonStyle = "button";
		intro.music = "music_intro";
		// The background stretches over the whole screen; the logo scales to fit its 400×200 rect.
		intro.imageElements = new[] { new GUIScreen.GUIImage("INTRO_BG", Tex("intro_bg"), ScaleMode.StretchToFill), new GUIScreen.GUIImage("INTRO_LOGO", Tex("logo"), ScaleMode.ScaleToFit) };
	}

	static void Selection() {
		Obj("CheckForInit", null, typeof(CheckForInit));
		MainCamera(null);
		GameObject gui = Obj("GUI", null);
		El(gui, "LEVEL_TITLE", 40, 40, 420, 40);
		El(gui, "LEVEL_PREVIEW", 40, 90, 420, 230);
		El(gui, "LEVEL_NAME", 40, 330, 420, 40);
		El(gui, "LEVEL_DESCRIPTION", 40, 370, 420, 60);
		El(gui, "CHARACTER_TITLE", 500, 40, 420, 40);
		Element2D portrait = El(gui, "CHARACTER_PORTRAIT", 560, 90, 300, 270);
		Element2D start = El(gui, "SELECTION_START", 760, 540, 180, 50);
		LevelInfo[] levels = {
			new LevelInfo { id = 1, scene = "Level_1", name = "level_1", description = "level_1_description" },
			new LevelInfo { id = 2, scene = "Level_Traffic", name = "level_2", description = "level_2_description" } };
		foreach (LevelInfo l in levels) {
			l.preview = Tex("level_" + l.id + "_preview");
			l.thumbnailNormal = Tex("level_" + l.id + "_thumb");
			l.thumbnailActive = Tex("level_" + l.id + "_thumb_active");
			// Thumbnail, coming-soon and lock share one rect per level, at x = 40 + (id − 1) ×
			// 120: level 1 at 40 and level 2 at 160.
			foreach (string s in new[] { "_THUMB", "_COMINGSOON", "_LOCK" }) El(gui, "LEVEL_" + l.id + s, 40 + (l.id - 1) * 120, 450, 110, 80);
		}
		// The first call builds the player prefabs. Characters are placed at x = 500 + (id − 1) ×
		// 140 (500, 640, 780), with the lock 40 pixels in and 30 down.
		foreach (CharacterInfo c in Characters()) {
			float x = 500 + (c.id - 1) * 140;
			El(gui, "CHARACTER_" + c.id, x, 380, 130, 150);
			El(gui, "CHARACTER_" + c.id + "_THUMB", x, 380, 130, 120);
			El(gui, "CHARACTER_" + c.id + "_NAME", x, 500, 130, 30);
			El(gui, "CHARACTER_" + c.id + "_LOCK", x + 40, 410, 50, 50);
		}

		LevelSelection ls = C<LevelSelection>(Obj("LevelSelection", null, typeof(LevelSelection)));
		ls.levels = levels;
		ls.lockIcon = Tex("lock");
		ls.title = "select_level";
		ls.titleStyleName = "title";
		ls.descriptionStyleName = "description";
		ls.thumbnailStyleName = "thumbnail";
		ls.comingSoonStyleName = "comingsoon";

		GameObject csGo = Obj("CharacterSelection", null, typeof(CharacterSelection));
		CharacterSelection cs = C<CharacterSelection>(csGo);
		// This is the same cached array that the loop above read.
		cs.characters = Characters();
		cs.lockedIcon = Tex("lock");
		cs.title = "select_character";
		cs.titleStyleName = "title";
		cs.detailsStyleName = "details";
		PortraitDisplay pd = C<PortraitDisplay>(Child(csGo, "Portrait", typeof(PortraitDisplay)));
		pd.portraitElement = portrait;
		pd.defaultPortrait = Tex("portrait_default");

		SelectionScreen ss = C<SelectionScreen>(Obj("SelectionScreen", null, typeof(SelectionScreen)));
		ss.characterSelection = cs;
		ss.levelSelection = ls;
		ss.music = "music_menu";
		ss.button = "start";
		ss.buttonStyleName = "button";
		ss.buttonElement = start;
	}

	static CharacterInfo[] Characters() {
		// The array is rebuilt when it is missing or when mike's template has been destroyed. All
		// three players are then made afresh, so the entries never mix old and new templates.
		if (characters == null || !mike) {
			mike = Player("Mike", 1);
			characters = new[] { Info("mike", 1, mike), Info("owen", 2, Player("Owen", 2)), Info("amanda", 3, Player("Amanda", 3)) };
		}
		return characters;
	}

	static CharacterInfo Info(string name, int id, GameObject prefab) {
		// The same prefab serves both in game and on the selection turntable. Textures are named
		// after the lower-case name, for example "owen_thumb".
		return new CharacterInfo { name = name, id = id, gamePrefab = prefab, turntablePrefab = prefab, thumbnailNormal = Tex(name + "_thumb"),
			thumbnailActive = Tex(name + "_thumb_active"), largeImage = Tex(name + "_large"), gamePortrait = Tex(name + "_portrait") };
	}

	static AnimationClip Anim(string name, float length, bool loop, params string[] events) {
		AnimationClip clip = new AnimationClip(name, length) { wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
		for (int i = 0; i < events.Length; i++)
			clip.AddEvent(new AnimationEvent { time = length * (i + 1) / (events.Length + 1), functionName = "DistributeAnimEvents", stringParameter = events[i] });
		return clip;
	}

	// Actions play on layer 1, over the idle, walk and run loops that CharAnim and GoonAnim cross-fade every frame.
	static void Clips(Animation a, params AnimationClip[] clips) {
		foreach (AnimationClip c in clips) {
			a.AddClip(c, c.name);
			// Only the three locomotion loops stay on layer 0; every other clip goes to layer 1.
			a[c.name].layer = c.name == "idle" || c.name == "walk" || c.name == "run" ? 0 : 1;
		}
	}

	// In front of the model, which faces its +z.
	static MeleeCollider Melee(GameObject parent, string name) {
		GameObject g = Child(parent, name, typeof(BoxCollider), typeof(MeleeCollider));
		// A trigger, so it reports overlaps without pushing.
		C<BoxCollider>(g).isTrigger = true;
		g.transform.localPosition = new Vector3(0, 1, 0.5f);
		return C<MeleeCollider>(g);
	}

	static GameObject Shuriken() {
		// Players and goons share one shuriken template.
		if (shuriken) return shuriken;
		shuriken = Prefab("Shuriken", null, typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(Shuriken));
		// A kinematic trigger sphere of radius 0.2: moved by code rather than physics, and it
		// reports overlaps.
		C<Rigidbody>(shuriken).isKinematic = true;
		C<SphereCollider>(shuriken).isTrigger = true;
		C<SphereCollider>(shuriken).radius = 0.2f;
		return shuriken;
	}

	// The player prefab: the parts Char.Awake and its parts fetch, under the names they look for.
	static GameObject Player(string name, int id) {
		GameObject p = Prefab(name, "Char", typeof(Animation), typeof(Char), typeof(MovementAxis), typeof(CharControl), typeof(Player),
			typeof(CharWeaponControl), typeof(SpecialMoves), typeof(CharInputHandler), typeof(CharInput), typeof(AnimationProperties),
			typeof(CharacterAnimationSets), typeof(CharAnim), typeof(CharJump), typeof(CharIdle), typeof(CharSwingAnim), typeof(RotateCharacter),
			typeof(CharacterHitFlash), typeof(InitGrapple));
		Char c = C<Char>(p);
		GameObject ground = Child(p, "GroundControl", typeof(CharacterController), typeof(CharGroundControl), typeof(KeepDistance));
		// The ground body is tagged Character and the swing body Player, two different tags for
		// the two physics parts.
		ground.tag = "Character";
		C<CharacterController>(ground).center = Vector3.zero;
		C<CharacterController>(ground).radius = 0.35f;
		GameObject swing = Child(p, "SwingControl", typeof(Rigidbody), typeof(CapsuleCollider), typeof(ConfigurableJoint), typeof(CharSwingControl));
		swing.tag = "Player";
		C<CapsuleCollider>(swing).center = Vector3.zero;
		GameObject gfx = Child(Child(p, "CharGfxBase"), "CharModel", typeof(SkinnedMeshRenderer));
		// The model sits one unit down, so hands and spine placed at 1.2 under it end up 0.2 above
		// the root.
		gfx.transform.localPosition = new Vector3(0, -1, 0);
		GameObject shoulder = Child(gfx, "Shoulder");
		Transform right = Child(gfx, "RightHand").transform, left = Child(gfx, "LeftHand").transform;
		right.localPosition = new Vector3(0.4f, 1.2f, 0);
		left.localPosition = new Vector3(-0.4f, 1.2f, 0);
		// The gun's muzzle: at the hand's height (the model sits a unit down), in front of it and clear of the swing body.
		GameObject nozzle = At(Child(right.gameObject, "GrappleNozzle"), 0.4f, 0.2f, 0.7f);
		GameObject grapple = Child(p, "Grapple", typeof(Rigidbody), typeof(SphereCollider), typeof(SpringJoint), typeof(GrappleControl));
		C<Rigidbody>(grapple).isKinematic = true;
		C<SphereCollider>(grapple).isTrigger = true;
		C<SphereCollider>(grapple).radius = 0.1f;
		C<GrappleControl>(grapple).character = c;
		Child(grapple, "Hook_GFX", typeof(MeshRenderer));
		Rope rope = C<Rope>(Child(p, "Rope", typeof(Rope)));
		rope.Hook = grapple.transform;
		rope.Character = nozzle.transform;
		rope.texture = Tex("rope");
		GameObject camPoint = Child(p, "CamPoint", typeof(SetCamPoint), typeof(PlayCam));
		C<SetCamPoint>(camPoint).c = c;
		C<PlayCam>(camPoint).character = c;

		Child(right.gameObject, "GrappleGun", typeof(MeshRenderer));
		Child(right.gameObject, "Shuriken_Gfx", typeof(MeshRenderer));
		Melee(right.gameObject, "Large_staff").gameObject.AddComponent<MeshRenderer>();
		Child(right.gameObject, "Large_staff_Gfx", typeof(MeshRenderer));
		GameObject chucks = Child(right.gameObject, "Nunchucks", typeof(MeshRenderer));
		Child(right.gameObject, "NunchuckGfx", typeof(MeshRenderer));
		Melee(chucks, "NunchucksColl");
		// The first four colliders are common to every player. The fifth depends on id: 1
		// GroundPunch, 2 BackFlip, 3 CorkScrew. Any id outside 1 to 3 throws.
		foreach (string m in new[] { "LeftHandCollider", "RightHandCollider", "LeftFootCollider", "RightFootCollider", new[] { "GroundPunchCollider", "BackFlipCollider", "CorkScrewCollider" }[id - 1] })
			Melee(gfx, m);

		Projectiles proj = C<Projectiles>(Child(p, "Projectiles", typeof(Projectiles)));
		proj.prefab_Shuriken = Shuriken();
		// These effect templates are made anew for each player, unlike the cached shuriken.
		proj.groundPunchEffect = Prefab("GroundPunchEffect", null, typeof(ParticleEmitter));
		proj.invisibilityEffect = Prefab("InvisibilityEffect", null, typeof(ParticleEmitter));

		c.charRenderer = C<SkinnedMeshRenderer>(gfx);
		c.charRenderer.material = Mat("Character");
		// The overlay starts clear, so the model shows unchanged.
		c.charRenderer.material.SetColor("_Overlay", Color.clear);
		CharControl control = C<CharControl>(p);
		control.character = c;
		control.charModel = gfx;
		control._targetBone = Child(gfx, "Spine").transform;
		control._targetBone.localPosition = new Vector3(0, 1.2f, 0);
		C<CharGroundControl>(ground).character = c;
		C<CharGroundControl>(ground).acceleration = 7;
		C<CharGroundControl>(ground).wallStickOffset = 0.2f;
		// The trail hangs under the ground body and follows it.
		C<CharGroundControl>(ground).superSpeedTrail = C<TrailRenderer>(Child(ground, "SuperSpeedTrail", typeof(TrailRenderer)));
		C<Player>(p).shockEffect = Prefab("ShockEffect", null, typeof(ParticleEmitter));
		C<CharSwingControl>(swing).character = c;
		C<CharJump>(p).character = c;
		C<CharAnim>(p).character = c;
		C<CharInput>(p).character = c;
		C<CharInputHandler>(p).c = c;
		C<CharIdle>(p).c = c;
		C<CharSwingAnim>(p).c = c;
		C<InitGrapple>(p).c = c;
		RotateCharacter rot = C<RotateCharacter>(p);
		rot.c = c;
		rot.shoulder = shoulder.transform;
		rot.model = gfx.transform;
		SpecialMoves sm = C<SpecialMoves>(p);
		sm.invisibilityMaterial = Mat("invisibility");
		sm.outlineRenderer = c.charRenderer;

		// Special-move events by id: Mike (1) gets the three ground-punch events, Amanda (3) the
		// two corkscrew events, and Owen (2) none.
		string[] special = id == 1 ? new[] { "GroundPunch_StartLethal", "GroundPunch_HitGround", "GroundPunch_EndLethal" } :
			id == 3 ? new[] { "CorkScrew_Begin", "CorkScrew_End" } : new string[0];
		Clips(C<Animation>(p),
			Anim("idle", 1, true), Anim("run", 0.8f, true), Anim("jump prep", 0.1f, false), Anim("jump up", 0.3f, false), Anim("jump down", 0.3f, false),
			Anim("jump prep alt", 0.1f, false), Anim("jump up alt", 0.3f, false), Anim("jump down alt", 0.3f, false), Anim("stick to wall", 0.5f, false),
			Anim("gethit1", 0.3f, false), Anim("gethit2", 0.3f, false), Anim("crouch frame", 0.1f, false), Anim("crouch start", 0.1f, false),
			Anim("crouch end", 0.1f, false), Anim("block frame", 0.1f, false), Anim("block start", 0.1f, false), Anim("block end", 0.1f, false),
			Anim("climb loop", 1, true), Anim("grapple swing", 1, true), Anim("grapple swing noArm", 1, true), Anim("grapple shoot", 0.3f, false),
			Anim("punch1", 0.4f, false, "Melee_StartLethal", "Melee_EndLethal"), Anim("punch2", 0.4f, false, "Melee_StartLethal", "Melee_EndLethal"),
			Anim("roundhouse kick", 0.5f, false, "Melee_StartLethal", "Melee_EndLethal"), Anim("crouch kick", 0.4f, false, "Melee_StartLethal", "Melee_EndLethal"),
			Anim("jump kick", 0.4f, false, "Melee_StartLethal", "Melee_EndLethal"),
			Anim("staff attack1", 0.5f, false, "Staff_StartLethal", "Staff_EndLethal"), Anim("staff attack2", 0.5f, false, "Staff_StartLethal", "Staff_EndLethal"),
			Anim("staff attack3", 0.6f, false, "Staff_StartLethal", "Staff_HitGround", "Staff_EndLethal"),
			Anim("nunchuck attack1", 0.4f, false, "Nunchucks_StartLethal", "Nunchucks_EndLethal"), Anim("nunchuck attack2", 0.4f, false, "Nunchucks_StartLethal", "Nunchucks_EndLethal"),
			Anim("shuriken throw", 0.3f, false, "Shurikens_Throw"), Anim("specialmove1", 0.8f, false, special),
			Anim("specialmove1 - backflip start", 0.3f, false), Anim("specialmove1 - backflip loop", 0.3f, true),
			Anim("specialmove2", 0.6f, false, "Invisibility_SpawnDust"));
		// Attacks and special moves on layer 2: the jump, fall, crouch and hurt clips CharAnim cross-fades on layer 1 leave them running to their end.
		foreach (AnimationState s in C<Animation>(p))
			if (s.name.StartsWith("punch") || s.name.EndsWith("kick") || s.name.Contains("attack") || s.name.StartsWith("shuriken") || s.name.StartsWith("grapple shoot") || s.name.StartsWith("special"))
				s.layer = 2;
		return p;
	}

	// A goon prefab: Goon and its parts on the root, with the Animation whose events Goon.DistributeAnimEvents takes.
	static GameObject Goon() {
		if (goon) return goon;
		goon = Prefab("MeleeGoon", "Enemy", typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animation), typeof(SkinnedMeshRenderer),
			typeof(AnimationProperties), typeof(CharacterHitFlash), typeof(Goon), typeof(EnemyWalker), typeof(GoonAnim), typeof(GoonWeaponControl));
		C<CapsuleCollider>(goon).center = new Vector3(0, 1, 0);
		// Rotation is frozen and z is locked, so the goon stays upright in the play plane; drag 5
		// damps its sliding.
		C<Rigidbody>(goon).constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		C<Rigidbody>(goon).drag = 5;
		Goon g = C<Goon>(goon);
		g.leftHand = Child(goon, "LeftHand").transform;
		g.rightHand = Child(goon, "RightHand").transform;
		g.leftHand.localPosition = new Vector3(-0.4f, 1.2f, 0);
		g.rightHand.localPosition = new Vector3(0.4f, 1.2f, 0);
		g.leftHandCollider = Melee(goon, "LeftHandCollider");
		g.rightHandCollider = Melee(goon, "RightHandCollider");
		g.leftFootCollider = Melee(goon, "LeftFootCollider");
		g.rightFootCollider = Melee(goon, "RightFootCollider");
		// Goon hits look for the player, which the player's colliders do not set.
		foreach (MeleeCollider m in new[] { g.leftHandCollider, g.rightHandCollider, g.leftFootCollider, g.rightFootCollider }) m.target = MeleeCollider.Target.Player;
		g.shurikenGfx = Child(g.rightHand.gameObject, "Shuriken_Gfx", typeof(MeshRenderer));
		// The template root sits at the origin, so this world position acts as 2.4 above the goon.
		At(Child(goon, "HealthBar", typeof(MeshRenderer)), 0, 2.4f, 0);
		g.prefab_Shuriken = Shuriken();
		g.deathShader = Shader.Find("Transparent/Diffuse");
		// Idle, walk and run go on layer 0; the hit, block, fall and attack clips go on layer 1.
		Clips(C<Animation>(goon), Anim("idle", 1, true), Anim("walk", 1, true), Anim("run", 0.7f, true), Anim("block", 0.3f, false),
			Anim("fall down", 0.6f, false), Anim("hit", 0.3f, false), Anim("block_hit", 0.3f, false), Anim("knock down", 0.8f, false),
			Anim("punch1", 0.4f, false, "Melee_StartLethal", "Melee_EndLethal"), Anim("punch2", 0.4f, false, "Melee_StartLethal", "Melee_EndLethal"),
			Anim("kick1", 0.5f, false, "Melee_StartLethal", "Melee_EndLethal"), Anim("shuriken throw", 0.3f, false, "Shurikens_Throw"));
		return goon;
	}

	static void Level(bool traffic) {
		Obj("CheckForInit", null, typeof(CheckForInit));
		GameObject gui = Obj("GUI", null);
		El(gui, "HUD_HEALTH", 20, 20, 220, 20);
		El(gui, "HUD_PORTRAIT", 20, 45, 60, 60);
		El(gui, "HUD_NAME", 90, 45, 140, 25);
		// Five columns for the five life icons. Likewise, the score table has eight columns for
		// eight digits and the ammo table three.
		El(gui, "HUD_LIVES", 90, 75, 150, 25, 5, 1);
		El(gui, "HUD_SCORE_TITLE", 20, 560, 100, 30);
		El(gui, "HUD_SCORE", 130, 560, 160, 30, 8, 1);
		El(gui, "HUD_WEAPON_TITLE", 700, 520, 120, 30);
		El(gui, "HUD_WEAPON", 830, 510, 60, 50);
		El(gui, "HUD_AMMO_TITLE", 700, 560, 40, 30);
		El(gui, "HUD_AMMO", 745, 560, 90, 30, 3, 1);
		El(gui, "RESULT_BAR", 0, 250, W, 80);
		El(gui, "STATS_SCREEN_BG", 160, 120, 640, 400, 0, 0, Tex("stats_bg"));
		El(gui, "SCREEN_TITLE", 160, 125, 640, 50);
		El(gui, "SCORE_FIELD", 160, 180, 640, 50);
		El(gui, "STATS_TITLE", 170, 240, 280, 40);
		El(gui, "STATS_TABLE", 170, 280, 280, 200, 3, 5);
		El(gui, "LEADERBOARD_BG", 480, 240, 310, 270, 0, 0, Tex("leaderboard_bg"));
		El(gui, "LEADERBOARD_TITLE", 480, 240, 310, 40);
		El(gui, "LEADERBOARD_TABLE", 480, 280, 310, 220, 4, 10);
		El(gui, "DIALOG_BOX", 230, 150, 500, 300);
		El(gui, "DIALOG_BG", 230, 150, 500, 300);
		El(gui, "DIALOG_TITLE", 350, 165, 360, 40);
		El(gui, "DIALOG_TEXT", 350, 210, 360, 160);
		El(gui, "DIALOG_BUTTON", 530, 390, 180, 44);
		El(gui, "DIALOG_CONTINUE", 530, 390, 180, 44);
		El(gui, "DIALOG_QUIT", 250, 390, 180, 44);
		El(gui, "DIALOG_PORTRAIT", 245, 165, 95, 130);
		El(gui, "DIALOG_ALTPORTRAIT", 245, 165, 95, 130);
		El(gui, "LOGO", 330, 10, 300, 100, 0, 0, Tex("logo"));
		Element2D pauseText = El(gui, "PAUSE_TEXT", 330, 130, 300, 60);
		Element2D pauseContinue = El(gui, "PAUSE_CONTINUE", 380, 340, 200, 50);
		Element2D submit = El(gui, "RESULT_SUBMIT", 200, 530, 200, 50);
		Element2D main = El(gui, "RESULT_MAIN", 560, 530, 200, 50);

		// The rig carries the camera scripts and the CameraControl tag, and the main camera is its
		// child.
		GameObject rig = Obj("CamControl", "CameraControl", typeof(CameraControl), typeof(CamZoom), typeof(CamOffset), typeof(CamDirector));
		MainCamera(rig);
		Obj("ShadowSystem", "ShadowSystem", typeof(CharacterShadow));
		Obj("RopePointManager", "RopePointManager", typeof(RopePointManager));
		GameObject floor = At(Obj("Floor", null, typeof(BoxCollider)), 0, -0.5f, 0);
		// A default box collider is one unit on each side. Scaled by 400 × 1 × 40 and centred at y
		// −0.5, its top is at y 0. It shares layer 8 with the traffic vehicles.
		floor.transform.localScale = new Vector3(400, 1, 40);
		floor.layer = 8;

		GameObject hudGo = Obj("HUD", "HUD", typeof(HUD));
		HUD hud = C<HUD>(hudGo);
		hud.font = new Font("commerce");
		hud.healthBar = Icon(hudGo, "Health", "HUD_HEALTH", Tex("healthbar"), 0, 1, Mat("healthbar", "_AlphaCut"));
		hud.healthBar.overrideMaterial.SetColor("_AddColor", Color.clear);
		hud.scoreTitel = Icon(hudGo, "ScoreTitle", "HUD_SCORE_TITLE", Tex("text"));
		hud.ammoTitel = Icon(hudGo, "AmmoTitle", "HUD_AMMO_TITLE", Tex("text"));
		hud.weaponTitel = Icon(hudGo, "WeaponTitle", "HUD_WEAPON_TITLE", Tex("text"));
		hud.weaponIcon = Icon(hudGo, "Weapon", "HUD_WEAPON", Tex("weapon_Melee"));
		hud.portrait = Icon(hudGo, "Portrait", "HUD_PORTRAIT", Tex("portrait_default"));
		hud.charName = Icon(hudGo, "Name", "HUD_NAME", Tex("text"));
		hud.scoreDigits = new HUDIcon[8];
		// Digit i draws in column i of its table from a four-frame strip.
		for (int i = 0; i < 8; i++) hud.scoreDigits[i] = Icon(hudGo, "Score" + i, "HUD_SCORE", Tex("digits"), i, 4);
		hud.ammoDigits = new HUDIcon[3];
		for (int i = 0; i < 3; i++) hud.ammoDigits[i] = Icon(hudGo, "Ammo" + i, "HUD_AMMO", Tex("digits"), i, 4);
		hud.lifeIcons = new HUDIcon[5];
		for (int i = 0; i < 5; i++) hud.lifeIcons[i] = Icon(hudGo, "Life" + i, "HUD_LIVES", Tex("life"), i);
		List<WeaponIconData> icons = new List<WeaponIconData>();
		// Each value of Weapons gets an icon texture named "weapon_" plus its name.
		foreach (Weapons w in Enum.GetValues(typeof(Weapons))) icons.Add(new WeaponIconData { weapon = w, texture = Tex("weapon_" + w) });
		hud.weaponIcons = icons.ToArray();

		GameObject resultGo = Obj("ResultScreen", null, typeof(ResultScreen));
		ResultScreen rs = C<ResultScreen>(resultGo);
		rs.submitButtonText = "submit_score";
		rs.mainButtonText = "main_menu";
		rs.buttonStyleName = "button";
		rs.titleStyleName = "title";
		rs.statsTitleStyleName = "stats_title";
		rs.statsEntryStyleName = "stats_entry";
		rs.deadSettings = Shade(0.8f, 1);
		rs.winSettings = Shade(0.4f, 0.3f);
		rs.submitButton = submit;
		rs.mainButton = main;
		GameObject board = Child(resultGo, "LeaderBoard", typeof(Highscores), typeof(LeaderBoard));
		board.tag = "Highscores";
		LeaderBoard lb = C<LeaderBoard>(board);
		lb.highscores = C<Highscores>(board);
		lb.titleStyleName = "title";
		lb.entryStyleName = "entry";

		DialogWriter dialog = C<DialogWriter>(Obj("Dialog", "Dialog", typeof(DialogWriter)));
		dialog.background = Tex("dialog_bg");
		// Return or Escape closes the dialog.
		dialog.closeOnKey = new[] { KeyCode.Return, KeyCode.Escape };
		dialog.backgroundStyleName = "dialog_bg";
		dialog.titleStyleName = "dialog_title";
		dialog.textStyleName = "dialog_text";
		dialog.buttonStyleName = "button";

		PauseScreen pause = C<PauseScreen>(Obj("Pause", "Pause", typeof(PauseScreen)));
		pause.dialog = dialog;
		pause.portrait = Tex("gramps");
		pause.pauseTextStyle = "pause";
		pause.buttonStyle = "button";
		pause.pauseText = "paused";
		pause.continueButton = pauseContinue;
		pause.element2D = pauseText;
		pause.camSettings = Shade(0.6f, 0.8f);
		Obj("DialogManager", null, typeof(DialogManager));
		Obj("Scoring", null, typeof(Scoring));

		// The traffic spawn is higher because vehicle roofs reach y 1.5, while the floor top is at
		// 0.
		GameObject spawn = At(Obj("SpawnPoint", null), 0, traffic ? 2.6f : 1.1f, 0);
		if (traffic) {
			Traffic();
		} else {
				// The wave sits at x 12. Its points A and B use world positions 10 and 14, just
				// above the floor.
				GameObject waveGo = At(Obj("Wave", null, typeof(Wave)), 12, 0, 0);
			Wave wave = C<Wave>(waveGo);
			wave.requiredForVictory = true;
			// One goon template serves as melee goon, shuriken goon and boss.
			wave.meleeGoon = wave.shurikenGoon = wave.boss = Goon();
			wave.groups = new[] { new Group { meleeGoons = 1, shurikenGoons = 0, pointA = At(Child(waveGo, "A"), 10, 0.1f, 0).transform, pointB = At(Child(waveGo, "B"), 14, 0.1f, 0).transform } };
		}

		Game game = C<Game>(Obj("Game", null, typeof(Game)));
		// Ensures mike's template exists before it is read.
		Characters();
		game.defaultPlayerPrefab = mike;
		game.initialSpawnPoint = spawn.transform;
		game.music = "music_level";
		game.deadCamSettings = Shade(0.8f, 1);
		game.winCamSettings = Shade(0.4f, 0.3f);
	}

	// The traffic level: lanes of vehicles to jump between, an intro pan, the traffic camera and a scrolling road with oncoming cars.
	static void Traffic() {
		GameObject pans = Obj("PanManager", "PanManager", typeof(PanManager));
		TrafficControl tc = C<TrafficControl>(Obj("TrafficControl", "TrafficControl", typeof(TrafficControl)));
		tc.vehicleSequence = new List<WalkableVehicle>();
		for (int lane = 0; lane < 2; lane++) {
			// Lane 0 is at z 0 and lane 1 at z −4.
			GameObject l = At(Obj("TrafficLane" + lane, "TrafficLane", typeof(TrafficLane)), 0, 0, lane * -4);
			// Lane 0 gets vehicles 0 and 2, lane 1 gets vehicles 1 and 3. With x = i × 8 + 4, they
			// sit at 4, 12, 20 and 28, alternating lanes.
			for (int i = lane; i < 4; i += 2) {
				GameObject v = At(Child(l, "Vehicle" + i, typeof(BoxCollider), typeof(BoxCollider), i == 1 ? typeof(WaveVehicle) : typeof(WalkableVehicle)), i * 8 + 4, 0, lane * -4);
				v.layer = 8;
				// The pivot at the front: the body reaches back past the end position (-5.5) where the lanes line the player up.
				BoxCollider[] boxes = v.GetComponentsInChildren<BoxCollider>();
				// The solid body spans local x −9 to 1 and y 0 to 1.5.
				boxes[0].center = new Vector3(-4, 0.75f, 0);
				boxes[0].size = new Vector3(10, 1.5f, 2);
				// The second box is a trigger of the same footprint, 1.25 to 2.75 high, just over
				// the roof.
				boxes[1].isTrigger = true;
				boxes[1].center = new Vector3(-4, 2, 0);
				boxes[1].size = new Vector3(10, 1.5f, 2);
				// The vehicle and its lane are both set to move on the RIGHT axis.
				C<WalkableVehicle>(v).movementAxis = C<TrafficLane>(l).movementAxis = Bobber.BobAxis.RIGHT;
				if (i == 1) {
					// The wave vehicle: a goon to beat on its roof before the next jump.
					Wave wave = C<Wave>(Child(v, "Wave", typeof(Wave)));
					wave.meleeGoon = wave.shurikenGoon = wave.boss = Goon();
					// In world terms, vehicle 1 stands at x 12 in lane z −4, so its body covers x
					// 3 to 13. The points at x 6 and 8, height 1.6, lie on its roof.
					wave.groups = new[] { new Group { meleeGoons = 1, shurikenGoons = 0, pointA = At(Child(wave.gameObject, "A"), 6, 1.6f, -4).transform, pointB = At(Child(wave.gameObject, "B"), 8, 1.6f, -4).transform } };
				}
				tc.vehicleSequence.Add(C<WalkableVehicle>(v));
			}
		}
		// Sorting by x gives vehicles 0, 1, 2, 3, so the sequence switches lanes at each step.
		tc.vehicleSequence.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
		tc.trafficCameraScript = C<TrafficCam>(Obj("TrafficCam", null, typeof(TrafficCam)));
		tc.panManager = C<PanManager>(pans);
		// One intro pan runs from (30, 6, −12) to (0, 3, −10) over 2 seconds, with no fade.
		tc.panManager.camPans = new List<CamPan> { new CamPan { transA = At(Child(pans, "PanA"), 30, 6, -12).transform, transB = At(Child(pans, "PanB"), 0, 3, -10).transform, time = 2, useFade = false } };
		RoadManager road = C<RoadManager>(Obj("RoadManager", "RoadManager", typeof(RoadManager)));
		road.roadSegments = new[] { Prefab("RoadSegment", null, typeof(MeshRenderer)) };
		road.opposingTraffic = new[] { Prefab("OncomingCar", null, typeof(MeshRenderer), typeof(BoxCollider)) };
		// Oncoming cars use a lane at z −6, beyond both vehicle lanes.
		road.opposingLanes = new[] { new OpposingLane { offsetZ = -6 } };
	}
}
