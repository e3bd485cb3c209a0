/*
 * Drives the example's level frame by frame through the Engine harness and checks enemies against
 * asserted positions, timings and counts: goons patrolling, attacking, blocking and dying, waves
 * and bosses leading to victory, and rats biting and fading. Level loads the level and stores the
 * level wave's melee goon in the static goonPrefab before any extra scene is registered, so the
 * scene-building lambdas below can instantiate it. Walk holds the horizontal axis until the player
 * reaches a target x, Kill deals overwhelming damage, and Point makes a marker transform for
 * patrol and spawn points.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// E1-E5: goons, waves and victory, bosses, rats, in the example's level (plus the objects a boss or rat scene would hold).
public class EnemyJobTests {
	/// <summary>
	/// Static so that the lambdas passed to Level can read it. Level sets it from the level's wave
	/// on each load.
	/// </summary>
	static GameObject goonPrefab;

	// The example's level with its player, the controls overlay closed and the spawn invulnerability over; "extra" is built as an
	// additional scene in place of the level's own wave unless that is kept.
	static Char Level(Action extra = null, bool keepWave = false, Action<Wave> atLoad = null) {
		return Play.Level(() => {
			// The wave is looked up by the object name "Wave". If the level has no such object,
			// GetComponent is called on null and throws.
			Wave wave = GameObject.Find("Wave").GetComponent<Wave>();
			goonPrefab = wave.meleeGoon;
			// atLoad runs while the wave still exists, so its fields can be retuned at load. E3
			// sets spawnRange to 9 and activateRange to 6 this way.
			if (atLoad != null) atLoad(wave);
			if (extra != null) {
				// The level's own wave is removed only when an extra scene is given and keepWave
				// is false. With no extra scene, it always stays.
				if (!keepWave) Object.Destroy(wave.gameObject);
				Engine.AddScene("Extra", extra);
				// Loading additively adds the extra scene's objects to the running level instead
				// of replacing it.
				Application.LoadLevelAdditive("Extra");
			}
		});
	}

	/// <summary>
	/// Unity's FindObjectsOfType returns only active objects. This is why E3 reaches its still
	/// inactive goon through GetComponentsInChildren(true) instead.
	/// </summary>
	static Goon[] Goons() { return Object.FindObjectsOfType(typeof(Goon)).Cast<Goon>().ToArray(); }

	/// <summary>
	/// Points sit at y 0.1 and z 0, so only x varies between them.
	/// </summary>
	static Transform Point(string name, float x) { return new GameObject(name) { transform = { position = new Vector3(x, 0.1f, 0) } }.transform; }

	static void Walk(Char c, float x, int max = 300) {
		// Mathf.Sign returns 1 for zero. A player already at x therefore gets dir 1, the loop
		// condition (x - pos) * dir > 0 is false at once, and no frame runs.
		float dir = Mathf.Sign(x - c.control.position.x);
		Engine.Axis("Horizontal", dir);
		// Steps frames until the player reaches or passes x, or max frames go by. For example,
		// from x 0 to 9.4, dir is 1 and stepping stops once position.x is at least 9.4.
		for (int i = 0; i < max && (x - c.control.position.x) * dir > 0; i++) Engine.Frame();
		// The axis is released so the player stops walking after the helper returns.
		Engine.Axis("Horizontal", 0);
	}

	/// <summary>
	/// 1000 damage is far beyond any health these tests read. The fourth argument is false, which
	/// E2 shows makes the damage unblockable, so blocking cannot soften the kill.
	/// </summary>
	static void Kill(Enemy e) { e.DoDamage(new Damage(1000, Vector3.zero, false, false, Damage.Type.Other)); }

	// E1 Goons fight

	[Fact]
	public void E1_AGoonWandersBetweenItsPoints_NoticesThePlayer_ThrowsShurikensFromAfar_AndPunchesUpClose() {
		Char c = Level();
		Goon g = Goons().Single();
		// Sentinels lie outside any x the goon reaches, so the first frame replaces both.
		float min = 99, max = -99;
		for (int i = 0; i < 400; i++) {
			Engine.Frame();
			min = Mathf.Min(min, g.transform.position.x);
			max = Mathf.Max(max, g.transform.position.x);
		}
		// Over 400 frames the patrol must straddle x 12: its lowest point lies between 9.5 and 12
		// and its highest between 12 and 14.5. No weapon may be active while it only wanders.
		Assert.InRange(min, 9.5f, 12f);
		Assert.InRange(max, 12f, 14.5f);
		Assert.Null(g.weaponControl.activeWeapon);

		Walk(c, 9.4f);
		// thrownFrom stays 0 until a shuriken first exists. punchedFrom starts at 99 so that any
		// punch lowers it.
		float thrownFrom = 0, punchedFrom = 99;
		for (int i = 0; i < 240; i++) {
			Engine.Frame();
			float dist = Mathf.Abs(g.transform.position.x - c.control.position.x);
			if (thrownFrom == 0 && Object.FindObjectOfType(typeof(Shuriken)) != null) thrownFrom = dist;
			if (g.anim.IsPlaying("punch1") || g.anim.IsPlaying("punch2") || g.anim.IsPlaying("kick1")) punchedFrom = Mathf.Min(punchedFrom, dist);
			// At frame 60 the player closes in to 12.6 so the goon can punch. Walk steps its own
			// frames inside this loop.
			if (i == 60) Walk(c, 12.6f);
		}
		Assert.InRange(thrownFrom, 2.5f, 6f);
		Assert.InRange(punchedFrom, 0f, 1.6f);
		// The throws and punches must together have taken the player's health below 90.
		Assert.True(GameInfo.playerHealth < 90);
	}

	[Fact]
	public void E1_AGoonSeeksAndAttacksAPlayerWithNoWeaponSelected() {
		Char c = Level();
		Goon g = Goons().Single();
		// No weapon selected, as before the player's weapon control has started.
		typeof(CharWeaponControl).GetProperty("activeWeapon").SetValue(c.weaponControl, null);
		Walk(c, 9.4f);
		bool attacked = false;
		for (int i = 0; i < 240 && !attacked; i++) {
			Engine.Frame();
			// The loop ends as soon as the goon's weapon control reports an attack.
			attacked = g.weaponControl.attacking;
		}
		Assert.True(attacked);
	}

	[Fact]
	public void E1_AWanderingGoonThatMeetsAWallTurnsBackToItsOtherPoint() {
		Level();
		GameObject wall = new GameObject("Wall", typeof(BoxCollider));
		wall.layer = 15;
		// The wall at x 13.3 lies inside the patrol span measured in the first test, so it cuts
		// the goon's walk to the right short.
		wall.transform.position = new Vector3(13.3f, 1, 0);
		wall.GetComponent<BoxCollider>().size = new Vector3(0.2f, 2, 2);
		Goon g = Goons().Single();
		// Waits until the goon is past 11.8 and heading right, toward the wall. After 120 more
		// frames it must be back between 10 and 11, near its other point.
		for (int i = 0; i < 600 && !(g.transform.position.x > 11.8f && g.walker.dir.x > 0); i++) Engine.Frame();
		Engine.Frames(120);
		Assert.InRange(g.transform.position.x, 10f, 11f);
	}

	[Fact]
	public void E1_AGoonAbortsAPunchWhileThePlayersFeetAreAboveItsReach() {
		Char c = Level();
		Goon g = Goons().Single();
		g.transform.position = new Vector3(12, 0, 0);
		// With the goon at 12 and the player's feet at x 10.8 and height 1.6, Attack must not
		// start. Lowering the feet by 0.6, to 1.0, brings them within reach.
		c.groundControl.transform.position = new Vector3(10.8f, 1.6f, 0);
		g.weaponControl.Attack();
		Assert.False(g.weaponControl.attacking);
		c.groundControl.transform.position -= Vector3.up * 0.6f;
		g.weaponControl.Attack();
		Assert.True(g.weaponControl.attacking);
	}

	[Fact]
	public void E1_AGoonRestartedDuringAForcedClip_AnimatesAgain_AndTakesTheNextForcedClip() {
		Level();
		Goon g = Goons().Single();
		g.animControl.ForceAnim("fall down", 0.1f, 0.1f);
		Engine.Frames(10);
		// Restart comes 10 frames into the forced clip. The test fails if the goon stays in fall
		// down, is not back on a locomotion clip after 30 frames, or ignores a second ForceAnim.
		g.Restart();
		Engine.Frames(30);
		Assert.False(g.anim.IsPlaying("fall down"));
		// IsPlaying is passed as the predicate, so the assert passes if any one of the three clips
		// is playing.
		Assert.Contains(new[] { "idle", "walk", "run" }, g.anim.IsPlaying);
		g.animControl.ForceAnim("fall down", 0.1f, 0.1f);
		Engine.Frame();
		Assert.True(g.anim.IsPlaying("fall down"));
	}

	// E2 Goons take damage and die

	[Fact]
	public void E2_ThePlayersFistsWearAGoonDown_ItsBarShowsIt_HitsPushItBack_AndItDiesForPointsAndAKill() {
		Char c = Level();
		Goon g = Goons().Single();
		// After each hit, the health bar material's _AlphaCut must equal health divided by
		// maxHealth, to 3 decimals.
		Material bar = Utils.Find(g.gameObject, "HealthBar").renderer.material;
		uint score = Scoring.instance.score;
		bool pushed = false, blocked = false;
		for (int i = 0; i < 150 && g != null; i++) {
			float x = g.transform.position.x, health = g.health;
			// Out of reach, the player walks in 20-frame steps to a point 1.1 short of the goon on
			// the player's side. For example, with the goon at 12 and the player at 9, the sign is
			// 1 and the target is 10.9. In reach, Z is held for 3 frames and then 11 frames pass.
			if (Mathf.Abs(x - c.control.position.x) > 1.2f) Walk(c, x - 1.1f * Mathf.Sign(x - c.control.position.x), 20);
			else {
				Play.Hold(KeyCode.Z, 3);
				Engine.Frames(11);
			}
			// g == null uses Unity's equality and is true once the goon is destroyed. This ends
			// the loop before a dead goon is read.
			if (g == null || g.dead) break;
			blocked |= g.blocking;
			if (g.health < health) {
				Assert.Equal(g.health / g.maxHealth, bar.GetFloat("_AlphaCut"), 3);
				// A hit that moves the goon more than 0.4 counts as a push.
				pushed |= Mathf.Abs(g.transform.position.x - x) > 0.4f;
			}
		}
		Assert.True(pushed);
		Assert.True(blocked);
		// A "Dead goon" object exists right after the death. Within 5 frames the Goon itself is
		// gone, and the kill has added 50 points and one kill.
		Assert.NotNull(GameObject.Find("Dead goon"));
		Engine.Frames(5);
		Assert.True(g == null);
		Assert.Equal(score + 50, Scoring.instance.score);
		Assert.Equal(1, Scoring.instance.kills);
	}

	[Fact]
	public void E2_BlockingCutsBlockableDamageToAThird_ABossToATenth_AndOnlyAnUnblockedHitHurts() {
		Level();
		Goon g = Goons().Single();
		g.blocking = true;
		// With the fourth argument true and the goon blocking, health ends at 22 and the plain hit
		// clip does not play.
		g.DoDamage(new Damage(10, Vector3.zero, false, true, Damage.Type.Other));
		Assert.Equal(22, g.health, 3);
		Assert.False(g.anim.IsPlaying("hit"));
		// With the fourth argument false, the full 10 lands even while blocking: 22 becomes 12 and
		// block_hit plays.
		g.DoDamage(new Damage(10, Vector3.zero, false, false, Damage.Type.Other));
		Assert.Equal(12, g.health, 3);
		Assert.True(g.anim.IsPlaying("block_hit"));
		g.modelType = Goon.Model.Rhymer;
		// As a Rhymer, a blockable 10 costs a tenth, so 12 becomes 11.
		g.DoDamage(new Damage(10, Vector3.zero, false, true, Damage.Type.Other));
		Assert.Equal(11, g.health, 3);
	}

	// E3 Waves and victory

	[Fact]
	public void E3_AWaveSpawnsThenActivatesItsGoonAsThePlayerNears_AndItsEndBringsVictoryAndTheResults() {
		// The two ranges make the steps observable. At x 3.5 the goon exists but is inactive, and
		// at x 7 it is active.
		Char c = Level(atLoad: w => { w.spawnRange = 9; w.activateRange = 6; });
		Assert.Empty(Goons());
		Walk(c, 3.5f);
		Goon g = ((Wave)Object.FindObjectOfType(typeof(Wave))).GetComponentsInChildren<Goon>(true).Single();
		Assert.False(g.gameObject.activeSelf);
		Walk(c, 7f);
		Engine.Frame();
		Assert.True(g.gameObject.activeSelf);
		Kill(g);
		Engine.Frames(5);
		// Within 5 frames of the kill the wave is gone and waveCompleted plays. The state stays
		// Playing until the next 60 frames bring Victory.
		Assert.True(Play.Playing("waveCompleted"));
		Assert.Null(Object.FindObjectOfType(typeof(Wave)));
		Assert.Equal(Game.State.Playing, Game.state);
		Engine.Frames(60);
		Assert.Equal(Game.State.Victory, Game.state);
		// Within 300 more frames, the results screen draws MISSION COMPLETED and KILLS:.
		Engine.Frames(300);
		Assert.Contains(Engine.drawn, d => d.text == "MISSION COMPLETED");
		Assert.Contains(Engine.drawn, d => d.text == "KILLS:");
	}

	[Fact]
	public void E3_VictoryWaitsForEveryWaveRequiredForIt() {
		// keepWave is true, so the level's wave stays and this second wave at x -12 adds a goon of
		// its own.
		Level(() => {
			GameObject go = new GameObject("Wave2");
			go.transform.position = new Vector3(-12, 0, 0);
			Wave w = go.AddComponent<Wave>();
			w.requiredForVictory = true;
			w.meleeGoon = goonPrefab;
			w.groups = new[] { new Group { meleeGoons = 1, shurikenGoons = 0, pointA = Point("A2", -14), pointB = Point("B2", -10) } };
		}, true);
		Goon[] goons = Goons();
		Assert.Equal(2, goons.Length);
		Kill(goons[0]);
		// 120 frames after only one goon is killed, the game must still be Playing, because the
		// other wave is not done.
		Engine.Frames(120);
		Assert.Equal(Game.State.Playing, Game.state);
		Kill(goons[1]);
		Engine.Frames(70);
		Assert.Equal(Game.State.Victory, Game.state);
	}

	// E4 Bosses

	[Fact]
	public void E4_TheSubsiderFightStartsAtItsTrigger_SpawnsItsSubWaveOnTime_AndForcesVictoryWhenAllAreDown() {
		Goon spokesperson = null;
		Char c = Level(() => {
			spokesperson = ((GameObject)Object.Instantiate(goonPrefab, new Vector3(9, 0.1f, 0), Quaternion.identity)).GetComponent<Goon>();
			GameObject arena = new GameObject("SubsiderBossBattle");
			arena.transform.position = new Vector3(4, 0, 0);
			// The trigger box is centred at x 4 and 1 unit wide, so Walk(c, 4) ends inside it.
			BoxCollider trigger = arena.AddComponent<BoxCollider>();
			trigger.isTrigger = true;
			trigger.center = new Vector3(0, 1.5f, 0);
			trigger.size = new Vector3(1, 2, 4);
			SubsiderBossBattle b = arena.AddComponent<SubsiderBossBattle>();
			b.spokespersons = new[] { spokesperson.gameObject };
			b.spokespersonPointA = Point("SpokesA", 7);
			b.spokespersonPointB = Point("SpokesB", 11);
			b.spokespersonsAttentionPoint = Point("Attention", 0);
			b.subWaves.Add(new SubWave { pointA = Point("SubA", 8), pointB = Point("SubB", 14), spawnPoint = Point("Spawn", 12), meleeEnemy = goonPrefab,
				shurikenEnemy = goonPrefab, numberMelee = 1, numberShuriken = 1 });
		});
		// The spokesperson stays disabled until the fight starts. It is still disabled 30 frames
		// after the player reaches the trigger and enabled by frame 70.
		Assert.False(spokesperson.enabled);
		Walk(c, 4);
		Engine.Frames(30);
		Assert.False(spokesperson.enabled);
		Engine.Frames(40);
		Assert.True(spokesperson.enabled);
		// The goon count shows the sub-wave arriving one goon at a time. There is 1 goon at frame
		// 160 after the trigger, 2 by frame 190 and 3 by frame 250. The melee and shuriken enemies
		// are both goonPrefab.
		Engine.Frames(90);
		Assert.Single(Goons());
		Engine.Frames(30);
		Assert.Equal(2, Goons().Length);
		Engine.Frames(60);
		Goon[] goons = Goons();
		Assert.Equal(3, goons.Length);
		Kill(goons[0]);
		Kill(goons[1]);
		Engine.Frames(90);
		// With one goon left the game stays Playing. Only the last kill brings waveCompleted, and
		// Victory follows within 60 frames.
		Assert.Equal(Game.State.Playing, Game.state);
		Kill(goons[2]);
		Engine.Frames(5);
		Assert.True(Play.Playing("waveCompleted"));
		Engine.Frames(60);
		Assert.Equal(Game.State.Victory, Game.state);
	}

	[Fact]
	public void E4_TheRhymerThrowsShurikensAtThePlayer_AndAfterTwoQuickThrowsHoldsThemBackForTenSeconds() {
		Goon rhymer = null;
		Char c = Level(() => {
			rhymer = ((GameObject)Object.Instantiate(goonPrefab, new Vector3(7, 0.1f, 0), Quaternion.identity)).GetComponent<Goon>();
			rhymer.modelType = Goon.Model.Rhymer;
			rhymer.transA = Point("RhymerA", 5);
			rhymer.transB = Point("RhymerB", 9);
		});
		Walk(c, 2.5f);
		AiWeapon shurikens = (AiWeapon)rhymer.weaponControl.FindWeapon(Weapons.Shurikens);
		Assert.IsType<RhymerShurikens>(shurikens);
		var thrown = new System.Collections.Generic.HashSet<Object>();
		// The loop runs until disiredDistance has jumped to 100 or more and two shurikens have
		// been seen. The HashSet counts each shuriken object once, across all frames.
		for (int i = 0; i < 600 && (shurikens.disiredDistance < 100 || thrown.Count < 2); i++) {
			Engine.Frame();
			foreach (Object s in Object.FindObjectsOfType(typeof(Shuriken))) thrown.Add(s);
		}
		Assert.Equal(2, thrown.Count);
		Assert.Equal(10000, shurikens.disiredDistance);
		// disiredDistance is still 10000 after 560 more frames, with the player at 90 health. It
		// is back to 6 after another 40 frames: about 600 frames of holding back in all.
		Engine.Frames(560);
		Assert.Equal(90, GameInfo.playerHealth);
		Assert.Equal(10000, shurikens.disiredDistance);
		Engine.Frames(40);
		Assert.Equal(6, shurikens.disiredDistance);
	}

	// E5 Rats

	static GameObject RatPrefab(out GameObject ragdoll) {
		GameObject rat = new GameObject("Rat");
		// The rat is built inactive, so Unity does not wake its components until every field below
		// has been assigned.
		rat.SetActive(false);
		rat.tag = "Enemy";
		foreach (Type t in new[] { typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animation), typeof(SkinnedMeshRenderer), typeof(Rat) }) rat.AddComponent(t);
		rat.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
		CapsuleCollider body = rat.GetComponent<CapsuleCollider>();
		body.center = new Vector3(0, 0.25f, 0);
		body.radius = 0.25f;
		body.height = 0.5f;
		// The rat and its ragdoll each get a child named Spine, so both hierarchies share that
		// bone name.
		new GameObject("Spine").transform.parent = rat.transform;
		GameObject teeth = new GameObject("Teeth", typeof(BoxCollider), typeof(RatTeeth));
		teeth.transform.parent = rat.transform;
		teeth.transform.localPosition = new Vector3(0, 0.5f, 0.5f);
		teeth.GetComponent<BoxCollider>().isTrigger = true;
		Rat r = rat.GetComponent<Rat>();
		r.biteCollider = teeth.collider;
		r.deathShader = Shader.Find("Transparent/Diffuse");
		Animation a = rat.GetComponent<Animation>();
		AnimationClip bite = new AnimationClip("rat_attack_run", 0.4f) { wrapMode = WrapMode.Loop };
		// In each 0.4 s loop, SetLethal at 0.1 s and SetNonLethal at 0.3 s frame a 0.2 s window,
		// both sent through DistributeAnimEvents.
		bite.AddEvent(new AnimationEvent { time = 0.1f, functionName = "DistributeAnimEvents", stringParameter = "SetLethal" });
		bite.AddEvent(new AnimationEvent { time = 0.3f, functionName = "DistributeAnimEvents", stringParameter = "SetNonLethal" });
		foreach (AnimationClip clip in new[] { new AnimationClip("rat_idle", 1) { wrapMode = WrapMode.Loop }, new AnimationClip("rat_run", 0.5f) { wrapMode = WrapMode.Loop }, bite, new AnimationClip("rat_die", 0.5f) })
			a.AddClip(clip, clip.name);
		ragdoll = new GameObject("RatRagdoll", typeof(SkinnedMeshRenderer));
		new GameObject("Spine").transform.parent = ragdoll.transform;
		// The ragdoll prefab is the object later found fading as RatRagdoll(Clone).
		r.ragdoll = Engine.Prefab(ragdoll);
		return Engine.Prefab(rat);
	}

	static RatWave Rats(float x, int rats, out GameObject ragdoll) {
		RatWave w = new GameObject("RatWave").AddComponent<RatWave>();
		w.transform.position = new Vector3(x, 0, 0);
		w.ratPrefab = RatPrefab(out ragdoll);
		w.ratsToSpawn = rats;
		// Each travel range starts and ends at the same x, 2 units to either side of the wave.
		w.rangeA = new RatTravelRange { startPos = Point("RatA1", x - 2), endPos = Point("RatA2", x - 2) };
		w.rangeB = new RatTravelRange { startPos = Point("RatB1", x + 2), endPos = Point("RatB2", x + 2) };
		return w;
	}

	[Fact]
	public void E5_ARatChargesAndBitesThePlayer_DiesIntoAFadingRagdoll_AndTheWaveCompletes() {
		GameObject ragdoll = null;
		Char c = Level(() => Rats(14, 2, out ragdoll));
		// Sorting by x makes rats[0] the leftmost rat.
		Rat[] rats = Object.FindObjectsOfType(typeof(Rat)).Cast<Rat>().OrderBy(r => r.transform.position.x).ToArray();
		Assert.Equal(2, rats.Length);
		// The two rats are spread across the lane, at z -0.15 and 0.15.
		Assert.Equal(new[] { -0.15f, 0.15f }, rats.Select(r => r.transform.position.z));
		float health = GameInfo.playerHealth;
		Walk(c, 11.5f);
		for (int i = 0; i < 400 && GameInfo.playerHealth == health; i++) Engine.Frame();
		// A single bite must cost exactly 7 health.
		Assert.Equal(health - 7, GameInfo.playerHealth);

		uint score = Scoring.instance.score;
		Kill(rats[0]);
		Engine.Frames(30);
		Assert.True(rats[0] == null);
		// Each rat kill is worth 50 points. The wave stays until its last rat is dead.
		Assert.Equal(score + 50, Scoring.instance.score);
		FadeOutAndDie fading = (FadeOutAndDie)Object.FindObjectOfType(typeof(FadeOutAndDie));
		Assert.Equal("RatRagdoll(Clone)", fading.name);
		Assert.NotNull(Object.FindObjectOfType(typeof(RatWave)));
		Kill(rats[1]);
		Engine.Frames(30);
		Assert.True(Play.Playing("waveCompleted"));
		Assert.Null(Object.FindObjectOfType(typeof(RatWave)));
		Engine.Frames(180);
		// 180 frames after the second kill, the ragdoll's alpha is partway faded. 60 frames later
		// the ragdoll is destroyed.
		Assert.InRange(fading.renderer.material.GetColor("_Color").a, 0.01f, 0.99f);
		Engine.Frames(60);
		Assert.True(fading == null);
	}

	[Fact]
	public void E5_ARatWhoseChargeEndsAtThePlayer_StopsItsAttack_AndDoesNotBiteWhileItStands() {
		GameObject ragdoll = null;
		Char c = Level(() => {
			RatWave w = Rats(14, 1, out ragdoll);
			RatTravelRange a = w.rangeA;
			// Swapping the ranges reverses the direction of the rat's charge relative to the
			// player.
			w.rangeA = w.rangeB;
			w.rangeB = a;
		});
		Rat rat = (Rat)Object.FindObjectOfType(typeof(Rat));
		Walk(c, 11f);
		// Waits for the rat to turn and face +x.
		for (int i = 0; i < 300 && rat.transform.forward.x < 0; i++) Engine.Frame();
		Assert.True(rat.transform.forward.x > 0);
		Assert.InRange(c.control.position.x - rat.transform.position.x, 0, 1);
		float health = GameInfo.playerHealth;
		int stood = 0;
		// stood counts the frames the rat stays at x 12, compared with Mathf.Approximately. It
		// must hold for at least 30 frames but move on before 200, and the player must lose no
		// health meanwhile.
		for (; stood < 200 && Mathf.Approximately(rat.transform.position.x, 12); stood++) Engine.Frame();
		Assert.InRange(stood, 30, 199);
		Assert.Equal(health, GameInfo.playerHealth);
	}
}
