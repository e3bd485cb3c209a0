/*
 * Plays the character through a loaded level by holding keys and stepping frames. It then checks
 * movement, climbing, slopes and slides, blocking, damage, death and respawn, idle zoom, the HUD,
 * screen fades and music. Most tests start from Play.LevelWithoutOverlay, which returns the
 * spawned Char. The helpers build trigger zones and solid boxes around the character, apply Damage
 * straight through the player's DoDamage, and read audio and HUD state. Health and lives are read
 * from GameInfo, and hits, blocks and score from Scoring.instance, after each hit or run of
 * frames.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// P1–P6, P14, M11–M13: the player in the example's level, its HUD, fades and music, driven by keys.
public class PlayerJobTests {
	// A box as a level holds it: a trigger zone with its component, or a solid block.
	static GameObject Box(string name, Vector3 pos, Vector3 size, bool trigger, string tag = null) {
		GameObject g = new GameObject(name);
		g.AddComponent<BoxCollider>().isTrigger = trigger;
		g.transform.position = pos;
		// Size goes through localScale, so the default unit BoxCollider spans size around pos. For
		// example, pos x 3.5 with size x 1 covers x 3 to 4.
		g.transform.localScale = size;
		if (tag != null) g.tag = tag;
		return g;
	}

	static T Zone<T>(Vector3 pos, Vector3 size) where T : Pickup {
		// The zone is a trigger box named after its component type, and oneTime is cleared on it.
		T p = Box(typeof(T).Name, pos, size, true).AddComponent<T>();
		p.oneTime = false;
		return p;
	}

	static void Hit(Char c, float amount, bool blockable, GameObject sender = null) {
		// Only the amount and blockable vary here; the position, the other flag and the type are
		// fixed. A sender, when given, is set on the Damage before DoDamage.
		Damage d = new Damage(amount, new Vector3(6, 2, 0), false, blockable, Damage.Type.Other);
		d.sender = sender;
		c.player.DoDamage(d);
	}

	/// <summary>
	/// Returns true when ManagedAudio holds at least one source for the clip, which these tests
	/// treat as the clip playing.
	/// </summary>
	static bool Playing(string clip) { return ManagedAudio.GetClip(clip).sources.Count > 0; }

	/// <summary>
	/// Reads the third UV of the icon's mesh, which the HUD tests compare with
	/// TextureMapper.GetOffset for the expected cell.
	/// </summary>
	static Vector2 DigitUV(HUDIcon icon) { return icon.GetComponent<MeshFilter>().mesh.uv[2]; }

	// P1

	[Fact]
	public void P1_Spawn_ChosenCharacterWiredAtSpawnPointAndBlinksFor2s() {
		Restart.Game();
		Engine.Screen(Scenes.W, Scenes.H);
		Scenes.Register();
		Application.LoadLevel(0);
		Engine.Frames(240);
		// Starts from scene 0 and reaches Level_1 through clicks at fixed screen points, then
		// waits up to 200 frames for the load.
		Play.ClickAt(480, 450, 1);
		Engine.Frames(120);
		Play.ClickAt(705, 440, 1);
		Play.ClickAt(850, 565, 1);
		for (int i = 0; i < 200 && Application.loadedLevelName != "Level_1"; i++) Engine.Frame();
		Engine.Frame();

		GameObject player = GameObject.FindWithTag("Char");
		Char c = player.GetComponent<Char>();
		// The spawned character is the prefab clone. It must stand within 0.05 of SpawnPoint and
		// be wired to the scene's camera and HUD.
		Assert.Equal("Owen(Clone)", player.name);
		Assert.True(Vector3.Distance(GameObject.Find("SpawnPoint").transform.position, c.control.position) < 0.05f);
		PlayCam cam = player.GetComponentInChildren<PlayCam>();
		Assert.Same(cam, c.camDirector.playCam);
		Assert.Same(cam, GameObject.FindWithTag("CameraControl").GetComponent<CameraControl>().mainScript);
		Assert.NotNull(HUD.instance);
		Assert.True(c.player.invunerable);
		GameObject.FindWithTag("Pause").GetComponent<PauseScreen>().HideControls();

		// Counts changes of the renderer's enabled flag over 115 frames; more than 15 toggles is
		// taken as blinking.
		int toggles = 0;
		bool shown = c.renderer.enabled;
		for (int i = 0; i < 115; i++) {
			Engine.Frame();
			if (c.renderer.enabled != shown) { toggles++; shown = c.renderer.enabled; }
		}
		Assert.True(toggles > 15);
		// Still inside the spawn's invulnerable window, a 30-point hit leaves health at 100.
		// Fifteen frames later the window has closed, the renderer stays on, and the same hit
		// takes health to 70.
		Hit(c, 30, false);
		Assert.Equal(100f, GameInfo.playerHealth);
		Engine.Frames(15);
		Assert.False(c.player.invunerable);
		Assert.True(c.renderer.enabled);
		Hit(c, 30, false);
		Assert.Equal(70f, GameInfo.playerHealth);
	}

	[Fact]
	public void P1_Spawn_ACharMissingItsSceneObjectsWarnsOfEachAndGoesOn() {
		Char c = Play.LevelWithoutOverlay();
		// Deactivating the level's character and CamControl removes the objects a new Char looks
		// for. A bare Char must then log one warning for each and log no exception.
		c.gameObject.SetActive(false);
		GameObject.Find("CamControl").SetActive(false);
		Engine.log.Clear();
		new GameObject("Bare").AddComponent<Char>();
		Assert.Contains("Warning: Char: couldn't find 'CamDirector' in any of my children", Engine.log);
		Assert.Contains("Warning: Char: couldn't find 'Projectiles' in any of my children", Engine.log);
		foreach (string name in new[] { "GrappleNozzle", "Hook_GFX", "CharGfxBase" })
			Assert.Contains("Warning: Char: couldn't find '" + name + "' in the scene", Engine.log);
		Assert.DoesNotContain(Engine.log, l => l.StartsWith("Exception"));
	}

	// P2

	[Fact]
	public void P2_Walk_ArrowsMoveAtTheSpeedLimitTurnAndStop() {
		Char c = Play.LevelWithoutOverlay();
		Vector3 start = c.control.position;
		// Sixty frames of holding right reach the 7-unit speed limit with the run animation on.
		// Forty frames after release the character has stopped 6 to 8 units from the start, at the
		// same height and back on idle.
		Engine.Key(KeyCode.RightArrow, true);
		Engine.Frames(60);
		Assert.Equal(7f, c.control.velocity.x, 1);
		Assert.True(c.animation["run"].enabled);
		Engine.Key(KeyCode.RightArrow, false);
		Engine.Frames(40);
		Assert.Equal(0f, c.control.velocity.x);
		Assert.InRange(c.control.position.x - start.x, 6f, 8f);
		Assert.Equal(start.y, c.control.position.y, 2);
		Assert.Equal(1f, c.animation["idle"].weight);
		// Twenty frames of holding left turn the facing to -1 on x.
		Play.Hold(KeyCode.LeftArrow, 20);
		Assert.Equal(-1f, c.control.direction.x);
	}

	[Fact]
	public void P2_Walk_StaysInTheLaneAndFallsOffEdges() {
		Char c = Play.LevelWithoutOverlay();
		float floor = c.control.position.y;
		// A z offset of 2 must be pulled back to 0 within one frame, keeping the character in its
		// lane.
		c.control.position += new Vector3(0, 0, 2);
		Engine.Frame();
		Assert.Equal(0f, c.control.position.z);
		// Raised 3 units, the character must fall and be grounded at the recorded floor height
		// within 40 frames.
		c.control.position += new Vector3(0, 3, 0);
		Engine.Frames(40);
		Assert.True(c.groundControl.isGrounded);
		Assert.Equal(floor, c.control.position.y, 3);
	}

	[Fact]
	public void P2_CrouchSlide_SlowsToAStopOnTheFloorAndStandsUp() {
		Char c = Play.LevelWithoutOverlay();
		Engine.Key(KeyCode.RightArrow, true);
		Engine.Frames(40);
		// Crouching while running drops the controller height from 2 to 0.7 and keeps a speed
		// between 3 and 6.9, under the 7 limit. The slide then slows to 0 on open floor.
		Engine.Key(KeyCode.DownArrow, true);
		Engine.Frames(10);
		Assert.True(c.groundControl.isCrouching);
		Assert.Equal(0.7f, c.groundControl.charController.height);
		Assert.InRange(c.control.velocity.x, 3f, 6.9f);
		Engine.Frames(55);
		Assert.Equal(0f, c.control.velocity.x, 1);
		Assert.True(c.groundControl.isGrounded);
		Assert.True(c.animation["crouch frame"].enabled);
		// Releasing both keys must stand the character up to height 2 within 5 frames and play
		// crouch end.
		Engine.Key(KeyCode.DownArrow, false);
		Engine.Key(KeyCode.RightArrow, false);
		Engine.Frames(5);
		Assert.False(c.groundControl.isCrouching);
		Assert.Equal(2f, c.groundControl.charController.height);
		Assert.True(c.animation["crouch end"].enabled);
	}

	// P3

	[Fact]
	public void P3_Jump_SpaceJumpsOrAltJumpsAndLandsWithASound() {
		Char c = Play.LevelWithoutOverlay();
		bool plain = false, alt = false;
		// Repeats up to ten jumps, stopping once both the plain and the alt jump animation have
		// been seen.
		for (int i = 0; i < 10 && !(plain && alt); i++) {
			float y0 = c.control.position.y, top = y0;
			bool landed = false;
			Play.Hold(KeyCode.Space, 1);
			for (int f = 0; f < 70; f++) {
				Engine.Frame();
				top = Mathf.Max(top, c.control.position.y);
				plain |= c.animation["jump up"].enabled;
				alt |= c.animation["jump up alt"].enabled;
				// A landing counts only in a frame where the peak was over 1 unit above the start,
				// the controller is grounded and the land clip has a source.
				landed |= top > y0 + 1 && c.groundControl.isGrounded && Playing("land");
			}
			// Each jump must peak between 2 and 2.6 units up and end at its starting height, with
			// 30 frames of rest before the next one.
			Assert.InRange(top - y0, 2f, 2.6f);
			Assert.True(landed);
			Assert.Equal(y0, c.control.position.y, 2);
			Engine.Frames(30);
		}
		Assert.True(plain && alt);
	}

	[Fact]
	public void P3_WallJump_JumpingAtABuildingSticksThenSpaceJumpsAway() {
		Char c = Play.LevelWithoutOverlay();
		// The building's collider spans x 3 to 4 and y -0.5 to 5.5. The character runs at it for
		// 12 frames, jumps, and gets up to 30 frames to stick.
		Box("Building", new Vector3(3.5f, 2.5f, 0), new Vector3(1, 6, 4), false, "Building");
		Engine.Key(KeyCode.RightArrow, true);
		Engine.Frames(12);
		Play.Hold(KeyCode.Space, 1);
		for (int i = 0; i < 30 && !c.groundControl.isSticking; i++) Engine.Frame();
		Engine.Key(KeyCode.RightArrow, false);
		Assert.True(c.groundControl.isSticking);
		float y = c.control.position.y;
		Engine.Frames(20);
		Assert.True(c.groundControl.isSticking);
		// While sticking the character may slide down, but by no more than 0.5 in 20 frames.
		Assert.InRange(y - c.control.position.y, 0f, 0.5f);
		Assert.True(c.animation["stick to wall"].enabled || c.animation["jump down"].enabled);
		// Space must release the wall at once and face the character away (-1 on x). Ten frames
		// later it must move at -9 on x and faster than 5 upward.
		Play.Hold(KeyCode.Space, 1);
		Assert.False(c.groundControl.isSticking);
		Assert.Equal(-1f, c.control.direction.x);
		Engine.Frames(10);
		Assert.Equal(-9f, c.control.velocity.x, 1);
		Assert.True(c.control.velocity.y > 5);
	}

	[Fact]
	public void P3_WallJump_OtherWallsAndLowHitsDoNotStick() {
		Char c = Play.LevelWithoutOverlay();
		// An untagged wall of the same size must never make the character stick during 60 frames
		// of jumping at it.
		Box("Wall", new Vector3(3.5f, 2.5f, 0), new Vector3(1, 6, 4), false);
		Engine.Key(KeyCode.RightArrow, true);
		Engine.Frames(12);
		Play.Hold(KeyCode.Space, 1);
		for (int i = 0; i < 60; i++) { Engine.Frame(); Assert.False(c.groundControl.isSticking); }
		Engine.Key(KeyCode.RightArrow, false);

		c = Play.LevelWithoutOverlay();
		// A Building-tagged wall reached by walking, with no jump, must not stick either. Its face
		// at x 3 must block the character.
		Box("Building", new Vector3(3.5f, 2.5f, 0), new Vector3(1, 6, 4), false, "Building");
		Engine.Key(KeyCode.RightArrow, true);
		for (int i = 0; i < 60; i++) { Engine.Frame(); Assert.False(c.groundControl.isSticking); }
		Assert.True(c.control.position.x < 3);
	}

	// P4

	[Fact]
	public void P4_Ladder_ClimbsWithUpHoldsStillAndJumpsOntoItsLedgeAtTheTop() {
		Char c = Play.LevelWithoutOverlay();
		// The ladder zone spans x 2.5 to 3.5 and y 0 to 4. The ledge's solid box spans x 3.5 to
		// 7.5 with its top at y 4.
		Zone<ClimbPoint>(new Vector3(3, 2, 0), new Vector3(1, 4, 2));
		Box("Ledge", new Vector3(5.5f, 2, 0), new Vector3(4, 4, 2), false);
		Engine.Key(KeyCode.RightArrow, true);
		for (int i = 0; i < 60 && !c.groundControl.isClimbing; i++) Engine.Frame();
		Engine.Key(KeyCode.RightArrow, false);
		Assert.True(c.groundControl.isClimbing);
		// Catching the ladder must set x to 2.7, inside the zone.
		Assert.Equal(2.7f, c.control.position.x, 2);
		Assert.True(c.animation["climb loop"].enabled);
		float y = c.control.position.y;
		// Twelve frames of up must climb between 1 and 1.1 units. With no key held, the height
		// must then stay put.
		Play.Hold(KeyCode.UpArrow, 12);
		Assert.InRange(c.control.position.y - y, 1f, 1.1f);
		Engine.Frames(30);
		y = c.control.position.y;
		Engine.Frames(20);
		Assert.Equal(y, c.control.position.y, 3);
		Engine.Key(KeyCode.UpArrow, true);
		// Holding up until climbing ends must take the character past y 4.2, then upward faster
		// than 5. It must land on the ledge at y 5, one above its top, and past its edge at x 3.5.
		for (int i = 0; i < 60 && c.groundControl.isClimbing; i++) Engine.Frame();
		Engine.Key(KeyCode.UpArrow, false);
		Assert.False(c.groundControl.isClimbing);
		Assert.True(c.control.position.y > 4.2f);
		Engine.Frames(8);
		Assert.True(c.control.velocity.y > 5);
		Engine.Frames(60);
		Assert.False(c.groundControl.isClimbing);
		Assert.Equal(5f, c.control.position.y, 2);
		Assert.True(c.control.position.x > 3.5f);
	}

	[Fact]
	public void P4_Ladder_DownAtTheFootStepsOff() {
		Char c = Play.LevelWithoutOverlay();
		Zone<ClimbPoint>(new Vector3(3, 2, 0), new Vector3(1, 4, 2));
		// Thirty frames of holding right reach the ladder, and five frames of down at its foot
		// must end the climb.
		Play.Hold(KeyCode.RightArrow, 30);
		Assert.True(c.groundControl.isClimbing);
		Play.Hold(KeyCode.DownArrow, 5);
		Assert.False(c.groundControl.isClimbing);
	}

	[Fact]
	public void P4_Slope_CountsAsGroundUntilLeftOrReset() {
		Char c = Play.LevelWithoutOverlay();
		// The slope zone spans x 2.5 to 5.5. Inside it, a lift of 2 units still counts as
		// grounded, a jump from there still rises, and walking on out of the zone must clear
		// walkingOnSlope.
		Zone<SlopePoint>(new Vector3(4, 3, 0), new Vector3(3, 6, 2));
		Play.Hold(KeyCode.RightArrow, 30);
		Assert.True(c.groundControl.walkingOnSlope);
		c.control.position += new Vector3(0, 2, 0);
		Engine.Frame();
		Assert.True(c.groundControl.isGrounded);
		float y = c.control.position.y;
		Play.Hold(KeyCode.Space, 1);
		Engine.Frames(10);
		Assert.True(c.control.position.y > y);
		Engine.Frames(40);
		Play.Hold(KeyCode.RightArrow, 60);
		Assert.False(c.groundControl.walkingOnSlope);

		c = Play.LevelWithoutOverlay();
		Zone<SlopePoint>(new Vector3(4, 3, 0), new Vector3(3, 6, 2));
		// The second run adds an ExitSlopePoint spanning x 5 to 5.5. After stopping past x 4.8,
		// the character must end before x 5.8 with walkingOnSlope cleared.
		Zone<ExitSlopePoint>(new Vector3(5.25f, 3, 0), new Vector3(0.5f, 6, 2));
		Engine.Key(KeyCode.RightArrow, true);
		for (int i = 0; i < 60 && c.control.position.x < 3.5f; i++) Engine.Frame();
		Assert.True(c.groundControl.walkingOnSlope);
		for (int i = 0; i < 60 && c.control.position.x < 4.8f; i++) Engine.Frame();
		Engine.Key(KeyCode.RightArrow, false);
		Engine.Frames(5);
		Assert.True(c.control.position.x < 5.8f);
		Assert.False(c.groundControl.walkingOnSlope);
	}

	[Fact]
	public void P4_Slide_CrouchInASlideZoneKeepsSlidingUntilItsEnd() {
		Char c = Play.LevelWithoutOverlay();
		// The slide zone spans x 2 to 10. Crouching inside it must hold the speed between 4.8 and
		// 5, and the crouch must outlast the release of down.
		Zone<SlidePoint>(new Vector3(6, 2, 0), new Vector3(8, 4, 2));
		Play.Hold(KeyCode.RightArrow, 45);
		Engine.Key(KeyCode.DownArrow, true);
		Engine.Frames(60);
		Assert.True(c.groundControl.isCrouching);
		Assert.InRange(c.control.velocity.x, 4.8f, 5f);
		Engine.Key(KeyCode.DownArrow, false);
		Engine.Frames(5);
		Assert.True(c.groundControl.isCrouching);
		// Once past x 10.5, beyond the zone's end, the crouch must end within 5 frames and the
		// character must have stopped.
		for (int i = 0; i < 120 && c.control.position.x < 10.5f; i++) Engine.Frame();
		Engine.Frames(5);
		Assert.False(c.groundControl.isCrouching);
		Assert.Equal(0f, c.control.velocity.x, 1);
	}

	// P5

	[Fact]
	public void P5_Block_XCutsBlockableDamageTo20Percent() {
		Char c = Play.LevelWithoutOverlay();
		Engine.Key(KeyCode.X, true);
		Engine.Frames(5);
		Assert.True(c.player.blocking);
		Assert.True(c.animation["block frame"].enabled);
		// A blockable 10 taken while blocking costs 20 percent, 2 points, leaving 98. It must
		// count as a block, not a hit, and play one of three block sounds.
		Hit(c, 10, true);
		Assert.Equal(98f, GameInfo.playerHealth);
		Assert.Equal(1, Scoring.instance.blocks);
		Assert.Equal(0, Scoring.instance.hits);
		Assert.True(Playing("block_hit_1") || Playing("block_hit_2") || Playing("block_hit_3"));
		// An unblockable 10 is taken in full, from 98 to 88, and counts as a hit even while
		// blocking.
		Hit(c, 10, false);
		Assert.Equal(88f, GameInfo.playerHealth);
		Assert.Equal(1, Scoring.instance.hits);
		Engine.Key(KeyCode.X, false);
		Engine.Frames(2);
		Assert.False(c.player.blocking);
		// Two frames after X is released blocking is off, so a blockable 10 costs the full amount,
		// from 88 to 78.
		Hit(c, 10, true);
		Assert.Equal(78f, GameInfo.playerHealth);
	}

	[Fact]
	public void P5_Block_NotWhileCrouchingOrInTheAirAndNoCrouchWhileBlocking() {
		Char c = Play.LevelWithoutOverlay();
		// X pressed while crouched must not start a block, and neither may X pressed in the air 10
		// frames after a jump.
		Engine.Key(KeyCode.DownArrow, true);
		Engine.Frames(3);
		Play.Hold(KeyCode.X, 5);
		Assert.False(c.player.blocking);
		Engine.Key(KeyCode.DownArrow, false);
		Engine.Frames(10);
		Play.Hold(KeyCode.Space, 1);
		Engine.Frames(10);
		Play.Hold(KeyCode.X, 3);
		Assert.False(c.player.blocking);
		Engine.Frames(60);
		// Blocking first and then pressing down must keep the block and refuse the crouch.
		Engine.Key(KeyCode.X, true);
		Engine.Frames(3);
		Play.Hold(KeyCode.DownArrow, 5);
		Assert.True(c.player.blocking);
		Assert.False(c.groundControl.isCrouching);
	}

	// P6

	[Fact]
	public void P6_Damage_HurtsFlashesAndPushesAwayFromTheSender() {
		Char c = Play.LevelWithoutOverlay();
		// The sender sits 2 units to the character's right, so the push must drive the velocity
		// below -3 on x.
		GameObject enemy = Box("Enemy", c.control.position + new Vector3(2, 0, 0), Vector3.one, true, "Enemy");
		Hit(c, 30, true, enemy);
		Assert.Equal(70f, GameInfo.playerHealth);
		Assert.Equal(1, Scoring.instance.hits);
		Assert.True(c.animation["gethit1"].enabled || c.animation["gethit2"].enabled);
		Engine.Frames(3);
		Assert.True(c.control.velocity.x < -3);
		// The health bar's _AlphaCut follows the health fraction: 70 of 100 gives 0.7. The hit
		// overlay's alpha must be 1 after 3 frames and 0 after 8.
		Assert.Equal(0.7f, HUD.instance.healthBar.renderer.material.GetFloat("_AlphaCut"), 3);
		Assert.Equal(1f, c.charRenderer.material.GetColor("_Overlay").a);
		Engine.Frames(5);
		Assert.Equal(0f, c.charRenderer.material.GetColor("_Overlay").a);
	}

	[Fact]
	public void P6_Death_CostsALifeAndRespawnsAtTheLastSavePointWithWeapon0() {
		Char c = Play.LevelWithoutOverlay();
		// The save point's zone is walked through on the way right, and its position is the
		// respawn spot checked later.
		Vector3 save = Zone<SavePoint>(new Vector3(3, 1, 0), new Vector3(1, 2, 2)).transform.position;
		Play.Hold(KeyCode.RightArrow, 60);
		c.weaponControl.PickupWeapon(Weapons.Staff);
		Assert.Equal(Weapons.Staff, c.weaponControl.activeWeapon.name);
		// A 200 hit kills from full health, setting the state to Dead and the time scale to 0.1.
		// One life is gone by 130 frames. By 260 the character is back at the save point with 100
		// health, Melee active in place of the Staff, invulnerable, at time scale 1, and
		// responding to keys.
		Hit(c, 200, true);
		Assert.Equal(Game.State.Dead, Game.state);
		Assert.False(c.player.alive);
		Assert.Equal(0.1f, Time.timeScale);
		Engine.Frames(130);
		Assert.Equal(4, GameInfo.playerLives);
		Engine.Frames(130);
		Assert.Equal(Game.State.Playing, Game.state);
		Assert.True(c.player.alive);
		Assert.Equal(save, c.control.position);
		Assert.Equal(100f, GameInfo.playerHealth);
		Assert.Equal(Weapons.Melee, c.weaponControl.activeWeapon.name);
		Assert.True(c.player.invunerable);
		Assert.Equal(1f, Time.timeScale);
		Play.Hold(KeyCode.LeftArrow, 20);
		Assert.True(c.control.position.x < save.x - 1);
	}

	[Fact]
	public void P6_GameOver_WhenTheLastLifeIsLost() {
		Char c = Play.LevelWithoutOverlay();
		// With one life left, a fatal hit takes lives to 0 and the state to GameOver. No respawn
		// may restore health in the following 100 frames.
		GameInfo.playerLives = 1;
		Hit(c, 200, false);
		Engine.Frames(125);
		Assert.Equal(0, GameInfo.playerLives);
		Engine.Frames(60);
		Assert.Equal(Game.State.GameOver, Game.state);
		Assert.False(c.player.alive);
		Engine.Frames(100);
		Assert.Equal(0f, GameInfo.playerHealth);
	}

	[Fact]
	public void P6_DeathBox_DropsThePlayerAfterItsDelay() {
		Char c = Play.LevelWithoutOverlay();
		// Walking into the death box must remove control while the character still lives.
		// Sixty-two frames later it must be dead with the state Dead.
		Zone<DeathBox>(new Vector3(3, 1, 0), new Vector3(1, 2, 2));
		Engine.Key(KeyCode.RightArrow, true);
		for (int i = 0; i < 60 && c.controls.allowControls; i++) Engine.Frame();
		Engine.Key(KeyCode.RightArrow, false);
		Assert.False(c.controls.allowControls);
		Assert.True(c.player.alive);
		Engine.Frames(62);
		Assert.False(c.player.alive);
		Assert.Equal(Game.State.Dead, Game.state);
	}

	[Fact]
	public void P6_KeepDistance_LandingOnAnEnemyPushesOff() {
		Char c = Play.LevelWithoutOverlay();
		// The enemy is a solid box spanning x 2.5 to 3.5 and y 0 to 2, and the character drops
		// onto it from y 4 at x 3.2.
		GameObject enemy = Box("Enemy", new Vector3(3, 1, 0), new Vector3(1, 2, 2), false, "Enemy");
		c.control.position = new Vector3(3.2f, 4, 0);
		for (int i = 0; i < 60 && !c.groundControl.charController.isGrounded; i++) Engine.Frame();
		Engine.Frames(60);
		// The character must end past the enemy's right edge at height 1, with no damage taken.
		Assert.True(c.control.position.x > enemy.collider.bounds.max.x);
		Assert.Equal(1f, c.control.position.y, 2);
		Assert.Equal(100f, GameInfo.playerHealth);
	}

	// P14

	[Fact]
	public void P14_IdleZoom_ZoomsInWhenStillAndBackOnAKeyOrMove() {
		Char c = Play.LevelWithoutOverlay(30);
		Transform cam = GameObject.FindWithTag("MainCamera").transform;
		Assert.False(c.idle.idle);
		// After 60 still frames the character turns idle with zoom 1. An X press must clear idle,
		// set zoom 0, and within 30 frames move the camera to a smaller z than the one recorded
		// while zoomed in.
		Engine.Frames(60);
		Assert.True(c.idle.idle);
		Assert.Equal(1f, c.camDirector.zoomControl.currentZoom);
		Engine.Frames(200);
		float near = cam.position.z;
		Play.Hold(KeyCode.X, 3);
		Assert.False(c.idle.idle);
		Assert.Equal(0f, c.camDirector.zoomControl.currentZoom);
		Engine.Frames(30);
		Assert.True(cam.position.z < near);
		Engine.Frames(60);
		Assert.True(c.idle.idle);
		Play.Hold(KeyCode.RightArrow, 10);
		Assert.False(c.idle.idle);
	}

	// M11

	[Fact]
	public void M11_HUD_ShowsHealthLivesScoreAmmoAndWeapon() {
		Char c = Play.LevelWithoutOverlay();
		HUD hud = HUD.instance;
		// At full health the bar's _AlphaCut is 1, every life icon is opaque, the weapon icon is
		// Melee's and the ammo digits are hidden.
		Assert.Equal(1f, hud.healthBar.renderer.material.GetFloat("_AlphaCut"));
		Assert.All(hud.lifeIcons, i => Assert.Equal(1f, i.alpha));
		Assert.Equal("weapon_Melee", hud.weaponIcon.texture.name);
		Assert.All(hud.ammoDigits, i => Assert.False(i.gameObject.activeSelf));
		TextureMapper digits = new TextureMapper(4, 4);
		Scoring.instance.AddScore(250);
		// These are the expected cells for the eight score digits after adding 250: cell 15 in the
		// four leading places, then cells 1, 2, 5 and 0.
		int[] shown = { 15, 15, 15, 15, 1, 2, 5, 0 };
		for (int i = 0; i < 8; i++) Assert.Equal(digits.GetOffset(shown[i]), DigitUV(hud.scoreDigits[i]));

		// After picking up Shurikens with 12 ammo and one frame, the ammo digits must show and
		// read cells 1, 2 and 15, with the number left-aligned and cell 15 after it.
		c.weaponControl.PickupWeapon(Weapons.Shurikens);
		c.weaponControl.GiveAmmo(Weapons.Shurikens, 12);
		Engine.Frame();
		Assert.Equal("weapon_Shurikens", hud.weaponIcon.texture.name);
		Assert.All(hud.ammoDigits, i => Assert.True(i.gameObject.activeSelf));
		Assert.Equal(digits.GetOffset(1), DigitUV(hud.ammoDigits[0]));
		Assert.Equal(digits.GetOffset(2), DigitUV(hud.ammoDigits[1]));
		Assert.Equal(digits.GetOffset(15), DigitUV(hud.ammoDigits[2]));

		// A fatal unblockable hit followed by 200 frames must leave the last of the five life
		// icons transparent.
		c.player.DoDamage(new Damage(200, Vector3.zero, false, false, Damage.Type.Other));
		Engine.Frames(200);
		Assert.Equal(new[] { 1f, 1f, 1f, 1f, 0f }, hud.lifeIcons.Select(i => i.alpha).ToArray());
	}

	[Fact]
	public void M11_HUD_HealthBelow25PulsesAndBeeps() {
		Char c = Play.LevelWithoutOverlay();
		Material bar = HUD.instance.healthBar.renderer.material;
		// At 50 health the bar's _AddColor alpha must stay 0 and no beep may play for 60 frames.
		Hit(c, 50, false);
		for (int i = 0; i < 60; i++) { Engine.Frame(); Assert.Equal(0f, bar.GetColor("_AddColor").a); }
		Assert.False(Playing("beep"));
		// A further 30 takes health to 20, under 25. Within 60 frames the alpha must peak above
		// 0.9 and the beep must play, and _AlphaCut must read 0.2, the health fraction.
		Hit(c, 30, false);
		float most = 0;
		bool beeped = false;
		for (int i = 0; i < 60; i++) {
			Engine.Frame();
			most = Mathf.Max(most, bar.GetColor("_AddColor").a);
			beeped |= Playing("beep");
		}
		Assert.True(most > 0.9f);
		Assert.True(beeped);
		Assert.Equal(0.2f, bar.GetFloat("_AlphaCut"), 3);
	}

	// M12

	[Fact]
	public void M12_Fades_LevelFadesInAndDeathTurnsTheScreenGreyUntilRespawn() {
		Char c = Play.LevelWithoutOverlay(1);
		// The fader starts opaque and must be clear 60 frames into the level.
		Assert.Equal(1f, Fader.color.a);
		Engine.Frames(60);
		Assert.Equal(0f, Fader.color.a);
		Engine.Frames(80);
		GameObject cam = GameObject.FindWithTag("MainCamera");
		GrayscaleMapEffect grey = cam.GetComponent<GrayscaleMapEffect>();
		MappedVignetting vignette = cam.GetComponent<SupahNinjasCamEffect>().vignetteEffect;
		// Within 60 frames of death the greyscale must be 1 and the vignette 0.8, with the fader
		// still clear. After 130 more frames the fader is opaque. After another 130 the respawned
		// character finds all three back at 0.
		Hit(c, 200, false);
		Engine.Frames(60);
		Assert.Equal(1f, grey.strength);
		Assert.Equal(0.8f, vignette.strength, 3);
		Assert.Equal(0f, Fader.color.a);
		Engine.Frames(130);
		Assert.Equal(1f, Fader.color.a);
		Engine.Frames(130);
		Assert.True(c.player.alive);
		Assert.Equal(0f, grey.strength);
		Assert.Equal(0f, vignette.strength);
		Assert.Equal(0f, Fader.color.a);
	}

	// M13

	[Fact]
	public void M13_Music_LevelTrackReplacesTheMenuTrackAndDeathLowersTheChannels() {
		AudioSource menu = null;
		// The callback passed to LevelWithoutOverlay starts a cross-fade to the menu track and
		// keeps that track's AudioSource.
		Char c = Play.LevelWithoutOverlay(30, () => {
			Engine.Frame();
			GameObject.FindWithTag("Music").GetComponent<Music>().CrossFadeMusic("music_menu", 1, 0.2f);
			Engine.Frames(20);
			menu = ManagedAudio.GetClip("music_menu").sources[0];
		});
		AudioSource level = ManagedAudio.GetClip("music_level").sources[0];
		Assert.True(level.isPlaying);
		Assert.Equal(1f, level.volume, 2);
		// menu == null uses Unity's overloaded equality, which is also true for a destroyed
		// AudioSource, so this passes once the menu source is gone. Assert.Null would only check
		// the reference.
		Assert.True(menu == null);

		Engine.Frames(100);
		// Death must lower the level track to 0.7 and the land clip's channel to 0.2. After
		// respawn both must return to 1.
		Hit(c, 200, false);
		Engine.Frames(100);
		Assert.Equal(0.7f, level.volume, 2);
		Assert.Equal(0.2f, Channels.VolumeForClip(ManagedAudio.GetClip("land"), 1), 2);
		Engine.Frames(250);
		Assert.True(c.player.alive);
		Assert.Equal(1f, level.volume, 2);
		Assert.Equal(1f, Channels.VolumeForClip(ManagedAudio.GetClip("land"), 1), 2);
	}
}
