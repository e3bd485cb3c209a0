/*
 * Plays the player's weapons and special moves in Level_1 against the level's goon and checks
 * health, animation clips, the HUD icon and the ammo kept in GameInfo. Each test begins with the
 * local Level helper, which builds the level through Play.LevelWithoutOverlay and can choose
 * another character first. Goon places that goon at a set distance and keeps it from fighting
 * back. Strike places it, presses Z, checks the clip and reads the goon's health, so a run of
 * Strike calls traces a combo's damage. The health numbers follow a goon that starts at 25: for
 * example, 25 - 7 = 18 after one nunchuck hit.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// P7–P13: the player's weapons and special moves in the example's level, against its goon, driven by keys.
public class WeaponJobTests {
	// The example's level with the chosen character (0: the level's default, Mike): no controls overlay, the 2 s of spawn invulnerability over.
	static Char Level(int character = 0) {
		return Play.LevelWithoutOverlay(130, () => {
			// 0 keeps the level's own character. Otherwise the selection screen is loaded inside
			// _Init, before Level_1.
			if (character == 0) return;
			Application.LoadLevel("_SelectionScreen");
			Engine.Frame();
			CharacterSelection cs = (CharacterSelection)UnityEngine.Object.FindObjectOfType(typeof(CharacterSelection));
			// selectedCharacter is a static property, hence the null target; the index is
			// one-based, so 2 picks characters[1].
			typeof(CharacterSelection).GetProperty("selectedCharacter").SetValue(null, cs.characters[character - 1]);
		});
	}

	// Levels after the first, as the example builds Level_1 but continuing the game (Game.isLevelBegin off).
	static void NextLevels(params string[] names) {
		// Scenes.Level is private and static; it is reached by reflection and given false.
		MethodInfo level = typeof(Scenes).GetMethod("Level", BindingFlags.NonPublic | BindingFlags.Static);
		foreach (string n in names)
			Engine.AddScene(n, () => { level.Invoke(null, new object[] { false }); ((Game)UnityEngine.Object.FindObjectOfType(typeof(Game))).isLevelBegin = false; });
	}

	// The wave's goon x in front of the player, still; it neither attacks nor blocks while the player can't be attacked.
	static Goon Goon(Char c, float x) {
		Goon g = (Goon)UnityEngine.Object.FindObjectOfType(typeof(Goon));
		// Only calls CantBeAttacked when it is needed. Tests call this again before each hit,
		// because a hit can knock the goon away.
		if (c.controls.canBeAttacked) c.controls.CantBeAttacked();
		g.transform.position = new Vector3(c.control.position.x + x, 0.1f, 0);
		// Stopping the rigidbody keeps knockback from the last hit from carrying the goon out of
		// reach.
		g.rigidbody.velocity = Vector3.zero;
		return g;
	}

	static Weapons Active(Char c) { return c.weaponControl.activeWeapon.name; }

	static string Icon() { return HUD.instance.weaponIcon.texture.name; }

	/// <summary>
	/// The cast throws InvalidCastException if the active weapon has no ammo.
	/// </summary>
	static int Ammo(Char c) { return ((WeaponWithAmmo)c.weaponControl.activeWeapon).ammo; }

	// Presses Z with the goon placed in reach, then waits out the attack; gives the goon's health after it.
	static float Strike(Char c, Goon g, string clip, int frames, float reach = 1) {
		Goon(c, reach);
		// The press takes 6 frames, after which the clip must already be playing; the clip name is
		// the failure message.
		Play.Press(KeyCode.Z, 5);
		Assert.True(c.animation.IsPlaying(clip), clip);
		Engine.Frames(frames);
		return g.health;
	}

	// P7

	[Fact]
	public void P7_PickupsAdd_NumberKeysSelect_ShiftAndCCycle_TheHudShowsTheWeapon_AndTheNextLevelKeepsThem() {
		Char c = Level();
		NextLevels("Level_2");
		// Picked up walking left: Staff at -1.5, then Nunchucks at -3, so Nunchucks is active and
		// the order is Melee, Staff, Nunchucks.
		Play.Item<WeaponPickup>(-1.5f).weapon = Weapons.Staff;
		Play.Item<WeaponPickup>(-3).weapon = Weapons.Nunchucks;
		Play.Walk(-1, 60);
		Assert.Equal(Weapons.Nunchucks, Active(c));
		Assert.Equal("weapon_Nunchucks", Icon());
		Play.Press(KeyCode.Alpha1);
		Assert.Equal(Weapons.Melee, Active(c));
		Assert.Equal("weapon_Melee", Icon());
		Play.Press(KeyCode.Alpha2);
		Assert.Equal(Weapons.Staff, Active(c));
		Play.Press(KeyCode.C);
		Assert.Equal(Weapons.Nunchucks, Active(c));
		// Shift, like C, steps to the next weapon, here wrapping from Nunchucks, the last, to
		// Melee, the first.
		Play.Press(KeyCode.LeftShift);
		Assert.Equal(Weapons.Melee, Active(c));
		// There is no ninth weapon, so Alpha9 changes nothing.
		Play.Press(KeyCode.Alpha9);
		Assert.Equal(Weapons.Melee, Active(c));
		// Staff is selected to check that the next level keeps the choice and not just the list.
		Play.Press(KeyCode.Alpha2);

		Application.LoadLevel("Level_2");
		Engine.Frames(130);
		c = GameObject.FindWithTag("Char").GetComponent<Char>();
		Assert.Equal(Weapons.Staff, Active(c));
		Assert.Equal("weapon_Staff", Icon());
		Assert.NotEqual(-1, c.weaponControl.FindIndexOfType(Weapons.Nunchucks));
		Assert.NotEqual(-1, c.weaponControl.FindIndexOfType(Weapons.Melee));
	}

	[Fact]
	public void P7_NoSwitchWhileTheWeaponIsInUse() {
		Char c = Level();
		c.weaponControl.PickupWeapon(Weapons.Staff);
		// Z starts a staff attack, and the switches pressed during it are ignored; 60 frames later
		// Alpha1 works.
		Play.Press(KeyCode.Z, 5);
		Play.Press(KeyCode.Alpha1);
		Play.Press(KeyCode.C);
		Assert.Equal(Weapons.Staff, Active(c));
		Engine.Frames(60);
		Play.Press(KeyCode.Alpha1);
		Assert.Equal(Weapons.Melee, Active(c));
	}

	// Put away and taken again while the same clip (idle) plays, the weapon shows again on the back.
	[Theory]
	[InlineData(Weapons.Staff, "Large_staff_Gfx")]
	[InlineData(Weapons.Nunchucks, "NunchuckGfx")]
	public void P7_AWeaponShowsAgainWhenReselected(Weapons weapon, string gfx) {
		Char c = Level();
		c.weaponControl.PickupWeapon(weapon);
		Engine.Frames(5);
		Assert.NotNull(GameObject.Find(gfx));
		Play.Press(KeyCode.Alpha1);
		Assert.Null(GameObject.Find(gfx));
		Play.Press(KeyCode.Alpha2);
		Assert.Equal(weapon, Active(c));
		Assert.NotNull(GameObject.Find(gfx));
	}

	// The weapons a level starts with come from GameInfo, the ammo too, however many levels on.
	[Fact]
	public void P7_AmmoIsKeptThroughEveryLevelChange() {
		Char c = Level();
		NextLevels("Level_2", "Level_3");
		c.weaponControl.PickupWeapon(Weapons.Shurikens);
		c.weaponControl.GiveAmmo(Weapons.Shurikens, 5);
		foreach (string level in new[] { "Level_2", "Level_3" }) {
			Application.LoadLevel(level);
			Engine.Frames(130);
			c = GameObject.FindWithTag("Char").GetComponent<Char>();
			Assert.Equal(Weapons.Shurikens, Active(c));
			Assert.Equal(5, Ammo(c));
			// The ammo count in GameInfo matches the weapon's own after each load.
			Assert.Equal(5, GameInfo.weaponStates[Weapons.Shurikens].ammo);
		}
	}

	// P8

	[Fact]
	public void P8_Fists_PunchPunchRoundhouse_CrouchKick_JumpKickOnTheWayDown_EachHitsTheGoon() {
		Char c = Level();
		Goon g = Goon(c, 1);
		// Fist damage per hit: punch1 25→21, punch2 →17 and roundhouse →13 take 4 each; crouch
		// kick →12 takes 1; jump kick →8 takes 4.
		Assert.Equal(21, Strike(c, g, "punch1", 40));
		Assert.Equal(17, Strike(c, g, "punch2", 40));
		Assert.Equal(13, Strike(c, g, "roundhouse kick", 45));
		// Down held for 10 frames to crouch before the kick, then released for 20.
		Engine.Key(KeyCode.DownArrow, true);
		Engine.Frames(10);
		Assert.Equal(12, Strike(c, g, "crouch kick", 40));
		Engine.Key(KeyCode.DownArrow, false);
		Engine.Frames(20);
		// Space is held for 8 frames, then 27 frames more put the player on the way down when Z is
		// pressed.
		Play.Hold(KeyCode.Space, 8);
		Engine.Frames(27);
		Assert.Equal(8, Strike(c, g, "jump kick", 40));
		Assert.True(c.groundControl.isGrounded);
		Assert.True(c.controls.allowControls);
	}

	// The next punch of the combo only within 0.6 s of the last one's end; later it starts over.
	[Fact]
	public void P8_TheComboStartsOverAfterAPause() {
		Char c = Level();
		Goon g = Goon(c, 1);
		Strike(c, g, "punch1", 40);
		Engine.Frames(40);
		// 46 frames of the first strike and then 40 more pass before the second press, so it plays
		// punch1 again: 25 - 4 - 4 = 17.
		Strike(c, g, "punch1", 40);
		Assert.Equal(17, g.health);
	}

	// P9

	[Fact]
	public void P9_Staff_ThreeHitCombo_Damage9_TheStaffModelInHandOnlyWhileItAttacks() {
		Char c = Level();
		c.weaponControl.PickupWeapon(Weapons.Staff);
		Engine.Frames(5);
		// The staff shows on the back (Large_staff_Gfx) and in the hand (Large_staff) only while
		// it attacks.
		Assert.Null(GameObject.Find("Large_staff"));
		Assert.NotNull(GameObject.Find("Large_staff_Gfx"));
		Goon g = Goon(c, 1.2f);
		Play.Press(KeyCode.Z, 5);
		Assert.NotNull(GameObject.Find("Large_staff"));
		Assert.Null(GameObject.Find("Large_staff_Gfx"));
		Engine.Frames(45);
		Assert.Equal(16, g.health);
		// 25 - 9 = 16 after the first hit and 7 after the second; the third takes more than the 7
		// left, so the goon dies.
		Assert.Equal(7, Strike(c, g, "staff attack2", 45, 1.2f));
		Strike(c, g, "staff attack3", 55, 1.2f);
		Assert.True(g.dead);
		Assert.Null(GameObject.Find("Large_staff"));
		Assert.NotNull(GameObject.Find("Large_staff_Gfx"));
	}

	// P10

	[Fact]
	public void P10_Nunchucks_TwoHitCombo_Damage7() {
		Char c = Level();
		c.weaponControl.PickupWeapon(Weapons.Nunchucks);
		Goon g = Goon(c, 1);
		Assert.Equal(18, Strike(c, g, "nunchuck attack1", 40));
		Assert.Equal(11, Strike(c, g, "nunchuck attack2", 40));
		// The third press starts the two-hit combo over at attack1: 25→18→11→4.
		Assert.Equal(4, Strike(c, g, "nunchuck attack1", 40));
		Assert.Null(GameObject.Find("NunchucksColl"));
	}

	// P11

	[Fact]
	public void P11_EachThrowFliesHitsAndCostsOne_AnAmmoPickupRefills_AtNoneTheWeaponGoes() {
		Char c = Level();
		c.weaponControl.PickupWeapon(Weapons.Shurikens);
		c.weaponControl.GiveAmmo(Weapons.Shurikens, 1);
		Goon g = Goon(c, 5);
		// 12 frames after the press, a shuriken is in flight toward the goon 5 ahead.
		Play.Press(KeyCode.Z, 12);
		Shuriken s = (Shuriken)UnityEngine.Object.FindObjectOfType(typeof(Shuriken));
		float x = s.transform.position.x;
		Engine.Frames(5);
		// More than 1 unit in 5 frames, and gone 20 frames later when it hits: 25 - 5 = 20.
		Assert.True(s.transform.position.x > x + 1);
		Assert.Equal(0, Ammo(c));
		Engine.Frames(20);
		Assert.True(s == null);
		Assert.Equal(20, g.health);
		// With no ammo left, the shuriken model is hidden, while the weapon stays active.
		Assert.Null(GameObject.Find("Shuriken_Gfx"));

		// Placed at x 0 and picked up within 20 frames without the player walking; the new ammo
		// count shows in GameInfo and brings the model back.
		Play.Item<AmmoPickup>(0).ammo = 2;
		Engine.Frames(20);
		Assert.Equal(2, Ammo(c));
		Assert.Equal(2, GameInfo.weaponStates[Weapons.Shurikens].ammo);
		Assert.NotNull(GameObject.Find("Shuriken_Gfx"));
		for (int i = 0; i < 2; i++) {
			// The goon is placed again before each of the two throws: 20 - 5 - 5 = 10.
			Goon(c, 5);
			Play.Press(KeyCode.Z, 50);
		}
		Assert.Equal(10, g.health);
		Assert.Equal(0, GameInfo.weaponStates[Weapons.Shurikens].ammo);
		// Pressing Z with no ammo plays noAmmo, removes the weapon, returns to Melee and clears
		// pickedUp.
		Play.Press(KeyCode.Z);
		Assert.True(Play.Playing("noAmmo"));
		Assert.Equal(Weapons.Melee, Active(c));
		Assert.Equal("weapon_Melee", Icon());
		Assert.Equal(-1, c.weaponControl.FindIndexOfType(Weapons.Shurikens));
		Assert.False(GameInfo.weaponStates[Weapons.Shurikens].pickedUp);
	}

	[Fact]
	public void P11_HoldingZ_ThrowsOnlyWhileThereIsAmmo() {
		Char c = Level();
		c.weaponControl.PickupWeapon(Weapons.Shurikens);
		c.weaponControl.GiveAmmo(Weapons.Shurikens, 2);
		Goon(c, 8);
		// Holding Z for 200 frames throws just the 2 shurikens there are ammo for. Unlike the
		// press in the test before, the empty weapon stays active.
		Play.Hold(KeyCode.Z, 200);
		Assert.Equal(0, Ammo(c));
		Assert.Equal(0, GameInfo.weaponStates[Weapons.Shurikens].ammo);
		Assert.Equal(Weapons.Shurikens, Active(c));
	}

	// P12

	// A rope point as a level holds it, with its effect (emitting while free).
	static ParticleEmitter RopePoint(Vector3 at) {
		GameObject p = new GameObject("RopePoint", typeof(MeshRenderer));
		// The tag marks the object as a rope point; the effect is a separate object, returned so
		// tests can read its emit flag.
		p.tag = "RopePoint";
		p.transform.position = at;
		ParticleEmitter fx = new GameObject("RopePointEffect", typeof(ParticleEmitter)).GetComponent<ParticleEmitter>();
		p.AddComponent<RopePoint>().effectEmiter = fx;
		return fx;
	}

	[Fact]
	public void P12_AMissFailsCleanly_TheNextGrappleHooksTheRopePointAhead_Swing_RopeUpAndDown_Release() {
		Char c = Level();
		// The nozzle the rope leaves from sits at the right hand's height, to 2 decimals.
		Assert.Equal(c.rightHand.position.y, c.grappleNozzle.position.y, 2);
		Vector3 point = new Vector3(4, 5, 0);
		ParticleEmitter fx = RopePoint(point);
		c.weaponControl.PickupWeapon(Weapons.GrappleGun);
		// A 3-frame walk left turns the player away from the point at x 4, so the grapple misses:
		// StartingFailSwing, then None after 30 frames.
		Play.Walk(-1, 3);
		Engine.Frames(20);
		Play.Press(KeyCode.Z, 12);
		Assert.Equal(InitGrapple.State.StartingFailSwing, c.initGrapple.swingState);
		Engine.Frames(30);
		Assert.Equal(InitGrapple.State.None, c.initGrapple.swingState);
		Assert.False(c.control.swingControl);
		Assert.False(c.grappleControl.active);

		Play.Walk(1, 3);
		Engine.Frames(20);
		Play.Press(KeyCode.Z, 30);
		// Facing right, the hook lands within 0.2 of the point, and the point's effect stops
		// emitting while it is hooked.
		Assert.Equal(InitGrapple.State.Swinging, c.initGrapple.swingState);
		Assert.True(c.control.swingControl);
		Assert.InRange(Vector3.Distance(c.grappleControl.transform.position, point), 0, 0.2f);
		Assert.False(fx.emit);
		Play.Hold(KeyCode.RightArrow, 60);
		Assert.True(c.control.position.x > point.x);
		float rope = c.grappleControl.joint.maxDistance;
		// Up for 20 frames shortens the rope by more than 1; Down lengthens it again by more than
		// 1.
		Play.Hold(KeyCode.UpArrow, 20);
		Assert.True(c.grappleControl.joint.maxDistance < rope - 1);
		rope = c.grappleControl.joint.maxDistance;
		Play.Hold(KeyCode.DownArrow, 20);
		Assert.True(c.grappleControl.joint.maxDistance > rope + 1);
		// Z lets go and the effect emits again. The last lines show that Space also lets go.
		Play.Press(KeyCode.Z, 60);
		Assert.Equal(InitGrapple.State.None, c.initGrapple.swingState);
		Assert.False(c.control.swingControl);
		Assert.True(fx.emit);
		Play.Walk(-1, 3);
		Engine.Frames(20);
		Play.Press(KeyCode.Z, 30);
		Assert.Equal(InitGrapple.State.Swinging, c.initGrapple.swingState);
		Play.Press(KeyCode.Space, 60);
		Assert.False(c.control.swingControl);
	}

	// A miss whose hook hits a wall on its way out is cut short; the next grapple still hooks.
	[Fact]
	public void P12_AMissIntoAWall_LeavesTheNextGrappleWorking() {
		Char c = Level();
		RopePoint(new Vector3(4, 5, 0));
		c.weaponControl.PickupWeapon(Weapons.GrappleGun);
		Play.Walk(-1, 3);
		Engine.Frames(20);
		// A wall 2 to the left and 0.6 up, in the hook's path as the player faces left.
		new GameObject("Wall", typeof(BoxCollider)).transform.position = c.control.position + new Vector3(-2, 0.6f, 0);
		Play.Press(KeyCode.Z, 40);
		Assert.Equal(InitGrapple.State.None, c.initGrapple.swingState);
		Play.Walk(1, 3);
		Engine.Frames(20);
		Play.Press(KeyCode.Z, 25);
		Assert.Equal(InitGrapple.State.Swinging, c.initGrapple.swingState);
	}

	// P13

	[Fact]
	public void P13_TheSpecialMovePickupGivesMikesGroundPunch_ItHitsOnce_EvenWhenHit_ThenWeapon0() {
		Char c = Level();
		Play.SpecialMoves(0);
		Engine.Frames(5);
		Assert.Equal(Weapons.GroundPunch, Active(c));
		Goon g = Goon(c, 1.2f);
		Play.Press(KeyCode.Z, 5);
		Assert.False(c.controls.allowControls);
		// A 5-damage hit in the middle of the move doesn't stop it: the goon still takes 15, 25 →
		// 10.
		c.player.DoDamage(new Damage(5, Vector3.zero, true, true, Damage.Type.Other));
		Engine.Frames(80);
		Assert.Equal(10, g.health);
		Assert.True(c.controls.allowControls);
		Assert.Equal(Weapons.Melee, Active(c));
		// Once used, the move is removed, pickedUp is cleared and Z punches again.
		Assert.Equal(-1, c.weaponControl.FindIndexOfType(Weapons.GroundPunch));
		Assert.False(GameInfo.weaponStates[Weapons.GroundPunch].pickedUp);
		Play.Press(KeyCode.Z, 5);
		Assert.True(c.animation.IsPlaying("punch1"));
	}

	// Owen's backflip and Amanda's corkscrew carry them into the goon for 20, then give the controls back.
	[Theory]
	[InlineData(2, Weapons.BackFlip)]
	[InlineData(3, Weapons.CorkScrew)]
	public void P13_BackflipAndCorkscrewHitTheGoonOnce(int character, Weapons move) {
		// 2 and 3 pick characters[1] and characters[2], the characters the move belongs to.
		Char c = Level(character);
		c.weaponControl.PickupWeapon(move);
		Goon g = Goon(c, 1.2f);
		Play.Press(KeyCode.Z, 80);
		// One hit of 20: 25 - 20 = 5.
		Assert.Equal(5, g.health);
		Assert.True(c.controls.allowControls);
		Assert.Equal(Weapons.Melee, Active(c));
		Assert.Equal(-1, c.weaponControl.FindIndexOfType(move));
	}

	// Super speed lasts 10 s, invisibility 6 s, throw mode 5 s, each from its own activation; then all is as before.
	[Fact]
	public void P13_SuperSpeedInvisibilityAndThrowMode_EachLastsItsTime() {
		Char c = Level();
		SpecialMoves sm = c.specialMoves;
		Func<bool>[] on = { () => sm.superSpeedActive, () => sm.invisibilityActive, () => sm.throwModeActive };
		float[] start = new float[3], end = new float[3];
		Weapons[] moves = { Weapons.SuperSpeed, Weapons.Invisibility, Weapons.ThrowMode };
		for (int i = 0; i < 3; i++) {
			// Each move is picked up and used in turn, waiting up to 120 frames for it to switch
			// on, so all three run at once.
			c.weaponControl.PickupWeapon(moves[i]);
			Play.Press(KeyCode.Z);
			for (int f = 0; f < 120 && !on[i](); f++) Engine.Frame();
			// Each start time is taken when its flag turns on, so each duration is measured from
			// its own activation.
			start[i] = Time.time;
			Engine.Frames(2);
		}
		// Super speed gives 1.5× movement and 2× idle speed, and invisibility both blocks attacks
		// and swaps the material.
		Assert.Equal(1.5f, c.control.speedMultiplier);
		Assert.Equal(2, c.animation["idle"].speed);
		Assert.False(c.controls.canBeAttacked);
		Assert.StartsWith("invisibility", c.charRenderer.materials[0].name);
		// Up to 700 frames; each move's end time is taken on the first frame its flag is off.
		for (int f = 0; f < 700 && (on[0]() || on[1]() || on[2]()); f++) {
			Engine.Frame();
			for (int i = 0; i < 3; i++)
				if (end[i] == 0 && !on[i]()) end[i] = Time.time;
		}
		Assert.Equal(new[] { 10f, 6f, 5f }, new[] { end[0] - start[0], end[1] - start[1], end[2] - start[2] }, new Within(0.1f));
		Assert.Equal(1, c.control.speedMultiplier);
		Assert.Equal(1, c.animation["idle"].speed);
		Assert.True(c.controls.canBeAttacked);
		Assert.StartsWith("Character", c.charRenderer.materials[0].name);
		Assert.Equal(Weapons.Melee, Active(c));
	}

	// A fist hit in throw mode lifts the goon's lane freeze and sends it flying toward the camera (-z).
	[Fact]
	public void P13_AThrowModeHitSendsTheGoonFlyingTowardTheCamera() {
		Char c = Level();
		c.weaponControl.PickupWeapon(Weapons.ThrowMode);
		Play.Press(KeyCode.Z);
		for (int f = 0; f < 120 && !c.specialMoves.throwModeActive; f++) Engine.Frame();
		Goon g = Goon(c, 1);
		Play.Press(KeyCode.Z, 30);
		// The hit sets the goon's z velocity to -10, and it is past z = -3 after 30 frames.
		Assert.Equal(-10f, g.rigidbody.velocity.z, 3);
		Assert.True(g.transform.position.z < -3);
	}

	/// <summary>
	/// Equal when within d of each other. GetHashCode returns 0 for every value, so close values
	/// can never differ by hash.
	/// </summary>
	class Within : System.Collections.Generic.IEqualityComparer<float> {
		readonly float d;
		public Within(float d) { this.d = d; }
		public bool Equals(float a, float b) { return Math.Abs(a - b) <= d; }
		public int GetHashCode(float a) { return 0; }
	}
}
