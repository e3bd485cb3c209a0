/*
 * Tests the game's helper code by stepping engine frames, where 60 frames make one second of game
 * time. Each test starts from Restart.Game; scenes are registered as builders that run when the
 * scene loads, and they take indices in the order added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The game's helpers that the jobs rest on: coroutine runner, rope points, GUI scaling, easing, Timer, level start-up, Utils.
public class CoreHelperTests {
	static IEnumerator WaitHalfASecond(List<int> frames) {
		frames.Add(Time.frameCount);
		yield return new WaitForSeconds(0.5f);
		frames.Add(Time.frameCount);
	}

	[Fact]
	public void Coroutines_Run_DrivesACoroutineAcrossFramesAndLevelLoads() {
		Restart.Game();
		Engine.AddScene("a", () => { });
		Engine.AddScene("b", () => { });
		List<int> frames = new List<int>();
		Coroutines.Run(WaitHalfASecond(frames));
		// Loading a level right after starting checks that the coroutine survives it; the 0.5 s
		// wait should end on frame 30.
		Application.LoadLevel("b");
		Engine.Frames(29);
		Assert.Equal(new[] { 0 }, frames);
		Engine.Frames(1);
		Assert.Equal(new[] { 0, 30 }, frames);
	}

	static RopePoint AddRopePoint(float x, float y) {
		GameObject go = new GameObject("point");
		go.transform.position = new Vector3(x, y, 0);
		go.AddComponent<ParticleEmitter>();
		RopePoint p = go.AddComponent<RopePoint>();
		p.effectEmiter = go.GetComponent<ParticleEmitter>();
		return p;
	}

	[Fact]
	public void RopePointManager_GetPoint_ChoosesTheNearestPointAheadAndAboveWithinRange() {
		Restart.Game();
		GameObject m = new GameObject("ropes");
		m.tag = "RopePointManager";
		RopePointManager rpm = m.AddComponent<RopePointManager>();
		// From the origin facing right, (-1, 1) is behind, (2, -0.5) below and (4, 3) farther,
		// leaving (2, 2).
		AddRopePoint(-1, 1);
		AddRopePoint(2, -0.5f);
		RopePoint near = AddRopePoint(2, 2);
		AddRopePoint(4, 3);
		bool found;
		Assert.Equal(new Vector3(2, 2, 0), rpm.GetPoint(Vector3.zero, Vector3.right, out found));
		Assert.True(found);
		Assert.False(near.effectEmiter.emit);
		// The nearest point ahead of (-9, 0) is (-1, 1), about 8.06 away, so the range must be
		// shorter than that.
		rpm.GetPoint(new Vector3(-9, 0, 0), Vector3.right, out found);
		Assert.False(found);
	}

	[Fact]
	public void Aspect_ConvertRectToNewContext_KeepsTheAnchorAndScalesWithResolution() {
		Restart.Game();
		Aspect a = new Aspect();
		a.aspect.aspectType = AspectType.scaleWithResolution;
		Rect r = a.ConvertRectToNewContext(new Rect(100, 100, 200, 100), new Rect(0, 0, 800, 600), new Rect(0, 0, 1600, 1200));
		// Doubling the context doubles position and size alike.
		Assert.Equal(new Rect(200, 200, 400, 200), r);
		a.aspect.aspectType = AspectType.keepPixelSize;
		// Size stays 200×100 while the centre keeps its relative place: (200, 150) in 800×600 maps
		// to (400, 300), giving x 300 and y 250.
		r = a.ConvertRectToNewContext(new Rect(100, 100, 200, 100), new Rect(0, 0, 800, 600), new Rect(0, 0, 1600, 1200));
		Assert.Equal(new Rect(300, 250, 200, 100), r);
	}

	[Fact]
	public void EasingFunction_EasesFromZeroToOneOnItsCurve() {
		Restart.Game();
		EasingFunction inOut = EasingFunction.Create(EasingType.easeInOut);
		Assert.Equal(0f, inOut.Ease(0f), 3);
		Assert.Equal(0.5f, inOut.Ease(0.5f), 2);
		Assert.Equal(1f, inOut.Ease(1f), 3);
		Assert.InRange(inOut.Ease(0.2f), 0.05f, 0.15f);
		Assert.InRange(EasingFunction.Create(EasingType.easeOut).Ease(0.2f), 0.4f, 0.9f);
		Assert.InRange(EasingFunction.Create(EasingType.easeIn).Ease(0.2f), 0f, 0.1f);
		// No easing gives null, not a linear curve, so callers must check for it.
		Assert.Null(EasingFunction.Create(EasingType.none));
	}

	[Fact]
	public void Timer_CountsGameTime_StandingStillUnderTimeScaleZero() {
		Restart.Game();
		Timer unset = null;
		// A null Timer converts to false.
		Assert.False(unset);
		Timer t = new Timer(1f);
		Engine.Frames(30);
		Assert.True(t);
		Assert.Equal(0.5f, t.progress, 3);
		Time.timeScale = 0;
		Engine.Frames(60);
		// The time stood still for 60 frames under timeScale 0.
		Assert.Equal(0.5f, t.time, 3);
		Time.timeScale = 1;
		Engine.Frames(31);
		Assert.False(t);
		// Progress is expected to stop at 1 rather than pass it.
		Assert.Equal(1f, t.progress);
	}

	[Fact]
	public void Timer_InRealTime_RunsOutUnderTimeScaleZero() {
		Restart.Game();
		Time.timeScale = 0;
		// This timer counts unscaled time, so it runs under timeScale 0: 15 frames are half of 0.5
		// s.
		Timer t = new Timer(0.5f, true);
		Engine.Frames(15);
		Assert.Equal(0.5f, t.progress, 3);
		Engine.Frames(16);
		Assert.False(t);
	}

	static IEnumerator WaitForLevel(CheckForInit init, List<bool> seen) {
		yield return LevelInitialization.WaitUntilReady();
		seen.Add(init.finished);
		seen.Add(GameObject.FindWithTag("_Init") != null);
	}

	[Fact]
	public void LevelStartUp_WaitUntilReady_RunsTheInitializersAndWaitsForThem() {
		Restart.Game();
		Engine.AddScene("level", () => { });
		Engine.AddScene("_Init", () => { new GameObject("_Init").tag = "_Init"; });
		CheckForInit init = new GameObject("init").AddComponent<CheckForInit>();
		Engine.Frames(3);
		Assert.False(init.finished);
		List<bool> seen = new List<bool>();
		Coroutines.Run(WaitForLevel(init, seen));
		Assert.Empty(seen);
		Engine.Frames(3);
		// Only the _Init scene's builder makes the tagged object, so the second true means that
		// scene was loaded during the wait.
		Assert.Equal(new[] { true, true }, seen);
	}

	static IEnumerator LoadBothWays(List<string> seen) {
		yield return null;
		yield return Utils.LoadScene("level");
		seen.Add(Application.loadedLevel + " " + (GameObject.Find("in level") != null));
		yield return Utils.LoadScene(0);
		seen.Add(Application.loadedLevel + " " + (GameObject.Find("in level") != null) + " " + (GameObject.Find("in menu") != null));
	}

	[Fact]
	public void Utils_LoadScene_LoadsByNameAndByIndex() {
		Restart.Game();
		Engine.AddScene("menu", () => new GameObject("in menu"));
		Engine.AddScene("level", () => new GameObject("in level"));
		List<string> seen = new List<string>();
		Coroutines.Run(LoadBothWays(seen));
		Engine.Frames(5);
		// menu is index 0 and level 1; loading index 0 is expected to drop the level's object and
		// bring back the menu's.
		Assert.Equal(new[] { "1 True", "0 False True" }, seen);
	}

	[Fact]
	public void Utils_GetDigit_HasDigit_CountFromTheUnits() {
		Restart.Game();
		// Digits count from the units: 4071 gives 1, 7, 0, 4, then 0 past its four digits.
		Assert.Equal(new[] { 1, 7, 0, 4, 0 }, new[] { Utils.GetDigit(4071, 0), Utils.GetDigit(4071, 1), Utils.GetDigit(4071, 2), Utils.GetDigit(4071, 3), Utils.GetDigit(4071, 4) });
		Assert.True(Utils.HasDigit(4071, 2));
		Assert.True(Utils.HasDigit(4071, 3));
		// HasDigit means within the number's length, so it is true even for a 0 digit; 0 itself
		// counts as having one digit.
		Assert.False(Utils.HasDigit(4071, 4));
		Assert.True(Utils.HasDigit(0, 0));
		Assert.Equal(0, Utils.GetDigit(0, 0));
		Assert.False(Utils.HasDigit(0, 1));
	}
}
