using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The stand-in engine is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start of the player, as a new page load gives: an empty engine and the game's statics as first loaded.</summary>
public static class Restart
{
	// page: the web page's script that Application.ExternalCall reaches (Page.ExternalCall), or none. It is set before the statics'
	// initialisers run again, as the page is there before the player loads.
	public static void Game(Action<string, object[]> page = null)
	{
		Type[] types = typeof(Game).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
		// Each class set up once the ordinary way before its fields are touched (what that does goes with the old world), so that no
		// reset below sets off a first initialiser in a half-reset world.
		foreach (Type t in types) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
		Engine.Reset();
		Engine.externalCall = page;
		// Every field back to its default first, so that no initialiser's work is wiped by a later reset.
		foreach (Type t in types)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		// Then the initialisers: the plain field initialisers before the static constructors that use other classes (GameSettings').
		foreach (Type t in types.Where(t => t.TypeInitializer != null).OrderBy(t => (t.Attributes & TypeAttributes.BeforeFieldInit) != 0 ? 0 : 1))
		{
			DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
			ILGenerator il = rerun.GetILGenerator();
			il.Emit(OpCodes.Call, t.TypeInitializer);
			il.Emit(OpCodes.Ret);
			rerun.Invoke(null, null);
		}
	}

	// Runs with the save data kept in a file, as the example keeps it, so that a restart reads it back.
	public static void WithPrefsFile(Action<string> run)
	{
		string file = Path.GetTempFileName();
		Engine.prefsFile = file;
		try { run(file); }
		finally
		{
			Engine.prefsFile = null;
			File.Delete(file);
		}
	}
}

/// <summary>The example's scenes played as a player plays them: the level, the mouse, the keys.</summary>
public static class Play
{
	// The example's level on its first load: the controls overlay it shows closed after 1 s, the 2 s of spawn invulnerability over.
	// atLoad runs after the level's first frame.
	public static Char Level(Action atLoad = null)
	{
		Restart.Game();
		Scenes.Register();
		Application.LoadLevel("_Init");
		Engine.Frame();
		Application.LoadLevel("Level_1");
		Engine.Frame();
		if (atLoad != null) atLoad();
		Engine.Frames(59);
		return Ready();
	}

	// Closes the controls overlay and waits out the spawn invulnerability; the player.
	public static Char Ready()
	{
		GameObject.FindWithTag("Pause").GetComponent<PauseScreen>().HideControls();
		Engine.Frames(130);
		return Player();
	}

	// The example's level with the controls overlay switched off in _Init, run for the frames given; inInit runs in _Init before the level loads.
	public static Char LevelWithoutOverlay(int frames = 130, Action inInit = null)
	{
		Restart.Game();
		Scenes.Register();
		Application.LoadLevel("_Init");
		Engine.Frame();
		GameObject.FindWithTag("Controls").GetComponent<Controls>().showFromStart = false;
		if (inInit != null) inInit();
		Application.LoadLevel("Level_1");
		Engine.Frames(frames);
		return Player();
	}

	public static Char Player() { return GameObject.FindWithTag("Char").GetComponent<Char>(); }

	// A press and release of the mouse at a point in GUI coordinates (y down from the top), then time for the screen to answer.
	public static void ClickAt(float x, float y, int frames = 5)
	{
		Engine.Mouse(x, Screen.height - y, true);
		Engine.Frame();
		Engine.Mouse(x, Screen.height - y, false);
		Engine.Frames(frames);
	}

	// The same in the middle of the element.
	public static void Click(string element, int frames = 5)
	{
		Rect r = Master2D.Rectangle(element);
		ClickAt(r.x + r.width / 2, r.y + r.height / 2, frames);
	}

	// A key down for one frame, then the frames given.
	public static void Press(KeyCode key, int frames = 1)
	{
		Engine.Key(key, true);
		Engine.Frame();
		Engine.Key(key, false);
		Engine.Frames(frames);
	}

	// A key down for the frames given, then one frame.
	public static void Hold(KeyCode key, int frames)
	{
		Engine.Key(key, true);
		Engine.Frames(frames);
		Engine.Key(key, false);
		Engine.Frame();
	}

	public static void Walk(float axis, int frames)
	{
		Engine.Axis("Horizontal", axis);
		Engine.Frames(frames);
		Engine.Axis("Horizontal", 0);
	}

	// Holds a direction until the condition holds (at most 10 s of frames).
	public static void WalkUntil(float axis, Func<bool> done)
	{
		Engine.Axis("Horizontal", axis);
		for (int i = 0; i < 600 && !done(); i++) Engine.Frame();
		Engine.Axis("Horizontal", 0);
	}

	// A pickup or hazard as a level holds it: a trigger box with a visible mesh, at (x, y).
	public static T Item<T>(float x, float y = 1) where T : Component
	{
		GameObject g = new GameObject(typeof(T).Name, typeof(BoxCollider), typeof(MeshRenderer));
		g.GetComponent<BoxCollider>().isTrigger = true;
		g.transform.position = new Vector3(x, y, 0);
		return g.AddComponent<T>();
	}

	// The special move pickup as a level holds it, each character's move set.
	public static SpecialMovePickup SpecialMoves(float x)
	{
		SpecialMovePickup p = Item<SpecialMovePickup>(x);
		p.mikeWeapon = Weapons.GroundPunch;
		p.owenWeapon = Weapons.BackFlip;
		p.amandaWeapon = Weapons.CorkScrew;
		return p;
	}

	public static bool Drew(string text) { return Engine.drawn.Any(d => d.text == text); }

	public static bool Playing(string clip) { return ManagedAudio.GetClip(clip).isRunning; }
}
