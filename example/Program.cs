/*
 * Drives the game from text: setup loads scene 0, runs one frame and prints a report, then each
 * line from standard input is read as a command. Each command is echoed and becomes key, axis or
 * mouse state on Engine plus some frames. Every command is followed by another Report, even one
 * that failed. Report prints the scene and player status and the list of GUI draws, each only when
 * it differs from what it printed last. The two static strings carry that memory between calls.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// The Unity player's part: loads the first scene, then runs frames for the commands read from standard input.
public static class Program {
	/// <summary>
	/// The status string is never empty, so the first Report always prints it. A frame with no
	/// draws yields an empty list, which equals the initial value, so nothing is printed for it
	/// until something has been drawn.
	/// </summary>
	static string lastDrawn = "", lastStatus = "";

	public static int Main(string[] args) {
		// A command-line argument wins over the PREFS_FILE environment variable; with neither set,
		// the value is null.
		Engine.prefsFile = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PREFS_FILE");
		Engine.Screen(Scenes.W, Scenes.H);
		Engine.externalCall = Page.ExternalCall;
		Scenes.Register();
		Application.LoadLevel(0);
		Engine.Frame();
		Report();
		string line;
		while ((line = Console.ReadLine()) != null) {
			// A null separator array splits on any whitespace, and empty entries are dropped, so
			// "key  A   3" gives three parts.
			string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0) continue;
			if (a[0].StartsWith("#")) { Console.WriteLine(line); continue; }
			Console.WriteLine("> " + line.Trim());
			// Only parse and lookup failures are caught: a bad number, an unknown key or command
			// name, or a missing argument (IndexOutOfRange). Any other exception ends the program.
			try { Run(a); } catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException) {
				Console.WriteLine("? " + e.Message + " (commands: key K [n], keys K1+K2 [n], axis NAME V, click X Y, wait N)");
			}
			Report();
		}
		return 0;
	}

	/// <summary>
	/// A missing count means one frame; "key A" equals "key A 1".
	/// </summary>
	static int Count(string[] a, int i) { return a.Length > i ? int.Parse(a[i], CultureInfo.InvariantCulture) : 1; }

	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Run(string[] a) {
		switch (a[0]) {
		case "key":
		case "keys":
			// Keys are joined with '+' and parsed case-insensitively. A name starting with a digit
			// gets "Alpha" in front, so "1" becomes Alpha1. An empty part, as in "A++B", fails on
			// k[0].
			KeyCode[] keys = a[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), char.IsDigit(k[0]) ? "Alpha" + k : k, true)).ToArray();
			foreach (KeyCode k in keys) Engine.Key(k, true);
			Engine.Frames(Count(a, 2));
			foreach (KeyCode k in keys) Engine.Key(k, false);
			// The extra frame lets the game see the release.
			Engine.Frame();
			break;
		case "axis":
			// This only sets the axis value; no frame runs until a later key, click or wait.
			Engine.Axis(a[1], Num(a[2]));
			break;
		case "click":
			// Input y counts down from the top, while the mouse position counts up from the
			// bottom. For example, "click 100 50" presses at (100, 550).
			float x = Num(a[1]), y = Scenes.H - Num(a[2]);
			Engine.Mouse(x, y, true);
			Engine.Frame();
			Engine.Mouse(x, y, false);
			Engine.Frame();
			break;
		case "wait":
			Engine.Frames(Count(a, 1));
			break;
		default:
			throw new ArgumentException("unknown command '" + a[0] + "'");
		}
	}

	// An outline or drop-shadow copy of a later draw: the same text or image and size, a few pixels off.
	static bool Copy(Engine.Drawn d, Engine.Drawn o) {
		return d.kind == o.kind && d.text == o.text && d.texture == o.texture && d.rect.width == o.rect.width && d.rect.height == o.rect.height
			&& Math.Abs(d.rect.x - o.rect.x) <= 4 && Math.Abs(d.rect.y - o.rect.y) <= 4;
	}

	// Prints the scene and the player, then what the GUI drew, each when it changed since the last print.
	static void Report() {
		GameObject player = GameObject.FindWithTag("Char");
		Char c = player == null ? null : player.GetComponent<Char>();
		string status = "[scene " + Application.loadedLevelName + (c == null || c.control == null ? "" : ", player " + player.name + " at " + c.control.position) + "]";
		if (status != lastStatus) Console.WriteLine(lastStatus = status);
		var all = Engine.drawn;
		// A draw is dropped when one of the next eight draws is a near copy of it, so only the
		// last of a run survives. A shadow at (102,52) followed by the text at (100,50) prints
		// only the text.
		string drawn = string.Join("\n", all.Where((d, i) => !all.Skip(i + 1).Take(8).Any(o => Copy(d, o))).Select(d => "  " + d));
		if (drawn == lastDrawn) return;
		lastDrawn = drawn;
		Console.WriteLine("[frame " + Time.frameCount + "] the GUI drew (outline and shadow copies left out):");
		Console.WriteLine(drawn.Length > 0 ? drawn : "  (nothing)");
	}
}
