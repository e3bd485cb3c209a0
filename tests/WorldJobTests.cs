/*
 * Runs a level through the Play and Engine helpers and checks pickups, hazards, save points and
 * moving platforms. Each test places items with Play.Item, advances frames with Engine.Frame or
 * Engine.Frames, then asserts on game state such as health, score, ammo, lives, playing sounds,
 * positions and transform parents. The game state is shared static state, so each test begins with
 * Play.Level or Restart.Game.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

// E6-E8: pickups, hazards and checkpoints, moving platforms, in the example's level with the objects a scene would hold.
public class WorldJobTests {
	// The clip plays where the object stood (a pickup bobs, so only near its place).
	static bool PlayingAt(string clip, Vector3 at) {
		// The null check skips audio sources that have been destroyed. Matching within 0.5 units
		// ties the sound to the object's spot and not just to the clip.
		return ManagedAudio.GetClip(clip).sources.Any(s => s != null && s.isPlaying && Vector3.Distance(s.transform.position, at) < 0.5f);
	}

	// E6

	[Fact]
	public void E6_WalkingIntoPickups_AppliesEachOnceWithItsSoundAndEffect_AndEachGoes() {
		Char c = Play.Level();
		HealthPickup health = Play.Item<HealthPickup>(-3);
		health.pickupSoundName = "beep";
		health.effect = Engine.Prefab(new GameObject("Sparkle"));
		ScorePickup score = Play.Item<ScorePickup>(-5);
		score.points = 100;
		WeaponPickup weapon = Play.Item<WeaponPickup>(-7);
		weapon.weapon = Weapons.Shurikens;
		weapon.ammo = 5;
		AmmoPickup ammo = Play.Item<AmmoPickup>(-9);
		SpecialMovePickup special = Play.Item<SpecialMovePickup>(-11);
		special.mikeWeapon = Weapons.GroundPunch;
		Vector3 at = health.transform.position;
		GameInfo.playerHealth = 50;
		uint points = Scoring.instance.score;

		// Health starting at 50 should read 60 after the pickup, so it adds 10. Walking back over
		// the same ground must leave it at 60, which shows each pickup applies only once.
		Play.Walk(-1, 40);
		Assert.Equal(60, GameInfo.playerHealth);
		Assert.True(PlayingAt("beep", at));
		Assert.InRange(Vector3.Distance(at, GameObject.Find("Sparkle(Clone)").transform.position), 0, 0.5f);
		Play.Walk(-1, 120);
		Play.Walk(1, 140);
		Assert.Equal(60, GameInfo.playerHealth);
		Assert.Equal(points + 100, Scoring.instance.score);
		// The weapon pickup carries 5 shurikens, and the ammo pickup is also walked over, so the
		// total is expected to be 10.
		Assert.Equal(10, GameInfo.weaponStates[Weapons.Shurikens].ammo);
		Assert.NotEqual(-1, c.weaponControl.FindIndexOfType(Weapons.GroundPunch));
		// Unity's overloaded == reports destroyed objects as null, which Assert.Null would not,
		// because the C# reference itself is still set.
		Assert.True(health == null && score == null && weapon == null && ammo == null && special == null);
	}

	[Fact]
	public void E6_APickupSpinsAndBobsWhileVisible_AndStopsWhenNot() {
		Play.Level();
		// Storing a ScorePickup as a RotatingPickup relies on the first deriving from the second.
		RotatingPickup p = Play.Item<ScorePickup>(20);
		Engine.Frames(30);
		Quaternion turn = p.transform.rotation;
		Vector3 pos = p.transform.position;
		Engine.Frames(10);
		Assert.NotEqual(turn, p.transform.rotation);
		Assert.NotEqual(pos.y, p.transform.position.y);
		// The bob has to stay inside this height band.
		Assert.InRange(p.transform.position.y, 0.8f, 1.2f);
		p.renderer.enabled = false;
		// One frame lets the hidden renderer take effect before the new baseline is sampled.
		Engine.Frame();
		turn = p.transform.rotation;
		pos = p.transform.position;
		Engine.Frames(10);
		Assert.Equal(turn, p.transform.rotation);
		Assert.Equal(pos, p.transform.position);
	}

	/// <summary>
	/// This initializer reports finished only once done is set, so the test decides when the level
	/// counts as ready.
	/// </summary>
	class Loading : Initializer {
		public bool done;
		public override bool finished { get { return done; } }
		public override IEnumerator Initialize() { yield break; }
	}

	[Fact]
	public void E6_APickupTouchedBeforeTheLevelIsReady_WaitsForIt_ThenAppliesAndGoes() {
		Play.Level();
		Loading loading = new GameObject("Loading").AddComponent<Loading>();
		GameInfo.playerHealth = 50;
		HealthPickup p = Play.Item<HealthPickup>(0);
		// Over 30 frames, health must stay the same and the pickup must still exist while loading
		// is not done.
		Engine.Frames(30);
		Assert.Equal(50, GameInfo.playerHealth);
		Assert.True(p != null);
		loading.done = true;
		Engine.Frames(5);
		Assert.Equal(60, GameInfo.playerHealth);
		Assert.True(p == null);
	}

	[Fact]
	public void E6_TheSpecialMovePickupGivesTheChosenCharactersMove() {
		Restart.Game();
		Scenes.Register();
		Application.LoadLevel("_SelectionScreen");
		Engine.Frames(60);
		// The clicks run in this order: level thumbnail, then character, then start.
		foreach (string e in new[] { "LEVEL_1_THUMB", "CHARACTER_3", "SELECTION_START" }) Play.Click(e);
		Engine.Frames(90);
		Char c = Play.Ready();
		Play.SpecialMoves(0);
		Engine.Frames(5);
		Assert.Equal("Amanda(Clone)", c.name);
		Assert.Equal(Weapons.CorkScrew, c.weaponControl.activeWeapon.name);
		Assert.Equal(-1, c.weaponControl.FindIndexOfType(Weapons.GroundPunch));
	}

	// E7

	// The hurt item and the pit rest on the floor: only the player walking in sets them off. Walked into from its right, the item pushes him back.
	[Fact]
	public void E7_HurtItemDamagesAndPushes_DeathBoxKills_ThePlayerRespawnsAtTheLastSavePoint() {
		Char c = Play.Level();
		SavePoint save = Play.Item<SavePoint>(-3);
		save.oneTime = false;
		HurtItem hurt = Play.Item<HurtItem>(-8, 0.5f);
		hurt.soundEffectLoop = "slide";
		hurt.hitSoundName = "shock_hit";
		hurt.oneTime = false;
		DeathBox pit = Play.Item<DeathBox>(5, 0.5f);
		pit.oneTime = false;
		Engine.Frames(30);
		Assert.True(PlayingAt("slide", hurt.transform.position));
		Assert.Equal(100, GameInfo.playerHealth);
		Assert.True(c.player.alive);

		// The player approaches the hurt item from its right and stops at the first loss of
		// health, which is expected to be exactly 10.
		Play.WalkUntil(-1, () => GameInfo.playerHealth < 100);
		Assert.Equal(90, GameInfo.playerHealth);
		Assert.True(PlayingAt("shock_hit", hurt.transform.position));
		Engine.Frame();
		// A positive x velocity means the player is pushed back to the right, away from the item.
		Assert.InRange(c.groundControl.velocity.x, 10, 30);
		Engine.Frames(60);
		Assert.True(c.control.position.x > -7);
		// The player walks right into the pit and must already be past x 4 when dying starts.
		Play.WalkUntil(1, () => c.player.dying);
		Assert.True(c.control.position.x > 4);
		Engine.Frames(60);
		Assert.Equal(Game.State.Dead, Game.state);
		Engine.Frames(300);
		// After this one death, 4 lives are expected.
		Assert.Equal(4, GameInfo.playerLives);
		Assert.Equal(Game.State.Playing, Game.state);
		// The precision argument rounds both values to one decimal place, so the player must
		// respawn at the save point's x of -3.
		Assert.Equal(-3, c.control.position.x, 1);
	}

	[Fact]
	public void E7_HurtItemsLoopStopsWhenItGoesOutOfSight() {
		Play.Level();
		HurtItem hurt = Play.Item<HurtItem>(20, 0.5f);
		hurt.soundEffectLoop = "slide";
		Engine.Frames(2);
		Assert.True(Play.Playing("slide"));
		hurt.renderer.enabled = false;
		Engine.Frames(2);
		Assert.False(Play.Playing("slide"));
	}

	[Fact]
	public void E7_AiDeathBoxRemovesAGoonThatFallsIn_AndLeavesThePlayerBe() {
		Char c = Play.Level();
		Goon goon = (Goon)UnityEngine.Object.FindObjectOfType(typeof(Goon));
		// Scaling the box to 4 by 1 by 4 makes sure a goon placed at x 30 lands in it. The second
		// box at x 0 checks that the player is not harmed.
		Play.Item<AiDeathBox>(30, 0.5f).transform.localScale = new Vector3(4, 1, 4);
		Play.Item<AiDeathBox>(0, 1);
		goon.transform.position = new Vector3(30, 1.5f, 0);
		Engine.Frames(60);
		Assert.True(goon == null);
		Assert.NotNull(GameObject.Find("Dead goon"));
		Assert.True(c.player.alive);
		Assert.Equal(100, GameInfo.playerHealth);
	}

	// E8

	[Fact]
	public void E8_AMovingPlatformCarriesAGoon_AndLetsItGoWhenItStepsOff() {
		Play.Level();
		Goon goon = (Goon)UnityEngine.Object.FindObjectOfType(typeof(Goon));
		MovingPlatformParenting platform = Play.Item<MovingPlatformParenting>(30, 0.5f);
		platform.GetComponent<BoxCollider>().size = new Vector3(4, 1, 4);
		goon.transform.position = new Vector3(30, 0.1f, 0);
		// The platform moves 0.1 per frame for 30 frames, 3 units in all, so a carried goon should
		// end near x 33.
		for (int i = 0; i < 30; i++) {
			platform.transform.position += new Vector3(0.1f, 0, 0);
			Engine.Frame();
		}
		Assert.Same(platform.transform, goon.transform.parent);
		Assert.InRange(goon.transform.position.x, 32.8f, 33.2f);
		// x 40 is beyond the platform's 4-wide collider around x 33, so the goon is off it.
		goon.transform.position = new Vector3(40, 0.1f, 0);
		Engine.Frame();
		Assert.Null(goon.transform.parent);
		// Moving the platform again must leave the released goon near x 40.
		platform.transform.position += new Vector3(1, 0, 0);
		Engine.Frame();
		Assert.InRange(goon.transform.position.x, 39.8f, 40.2f);
	}

	[Fact]
	public void E8_AMovingPlatformCarriesADestructable_AndLetsItGoWhenItLeaves() {
		Play.Level();
		MovingPlatformParenting platform = Play.Item<MovingPlatformParenting>(30, 0.5f);
		platform.GetComponent<BoxCollider>().size = new Vector3(4, 1, 4);
		GameObject crate = new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody));
		crate.tag = "Destructable";
		// Making the crate kinematic keeps gravity from moving it, so only parenting can change
		// its position.
		crate.GetComponent<Rigidbody>().isKinematic = true;
		crate.transform.position = new Vector3(30, 1, 0);
		Engine.Frame();
		Assert.Same(platform.transform, crate.transform.parent);
		crate.transform.position = new Vector3(40, 1, 0);
		Engine.Frame();
		Assert.Null(crate.transform.parent);
		platform.transform.position += new Vector3(1, 0, 0);
		Engine.Frame();
		Assert.Equal(40, crate.transform.position.x, 3);
	}
}
