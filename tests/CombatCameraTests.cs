/*
 * Checks character, combat and camera behaviour by stepping engine frames at 60 per second. Most
 * tests load a level with Play.Level and use its player and goon; the rest reset the game and
 * build bare objects with just the components under test.
 */
using UnityEngine;
using Xunit;

// Character, combat and camera classes (issue 6), run as the game joins them.
public class CombatCameraTests {
	/// <summary>
	/// Needs a Goon in the scene, else g is null and the next line throws; only x and z are kept,
	/// and the height is fixed at 0.1.
	/// </summary>
	static Goon GoonAt(Vector3 pos) {
		Goon g = (Goon)Object.FindObjectOfType(typeof(Goon));
		g.transform.position = new Vector3(pos.x, 0.1f, pos.z);
		return g;
	}

	// Character animation

	[Fact]
	public void HitFlashEndsAfterItsTime() {
		Restart.Game();
		GameObject go = new GameObject("CharGfx", typeof(SkinnedMeshRenderer));
		go.renderer.material = new Material(Shader.Find("Character"));
		// The first read of material makes the renderer's own copy of the assigned one; this
		// colour and every later read use that copy.
		go.renderer.material.SetColor("_Overlay", Color.clear);
		HitFlash flash = go.AddComponent<CharacterHitFlash>();
		flash.BeginFlash(0.3f);
		// A 0.3 s flash lasts 18 frames: still full at 9, over by 21.
		Engine.Frames(9);
		Assert.Equal(1f, go.renderer.material.GetColor("_Overlay").a);
		Engine.Frames(12);
		Assert.Equal(0f, go.renderer.material.GetColor("_Overlay").a);
	}

	[Fact]
	public void MultiplyAllSpeedTwiceThenOnceRestoresEveryBaseSpeed() {
		Restart.Game();
		GameObject go = new GameObject("Goon", typeof(Animation));
		Animation anim = go.GetComponent<Animation>();
		anim.AddClip(new AnimationClip("idle", 1), "idle");
		anim.AddClip(new AnimationClip("run", 1), "run");
		anim["run"].speed = 0.5f;
		AnimationProperties props = go.AddComponent<AnimationProperties>();
		props.MultiplyAllSpeed(2f);
		Assert.Equal(new[] { 2f, 1f }, new[] { anim["idle"].speed, anim["run"].speed });
		// Speeds are expected to scale from each clip's base speed, not compound: a factor of 1
		// brings run back to 0.5 rather than leaving it at 1.
		props.MultiplyAllSpeed(1f);
		Assert.Equal(new[] { 1f, 0.5f }, new[] { anim["idle"].speed, anim["run"].speed });
	}

	[Fact]
	public void AnimationSetsPlayTheWeaponVariantWhereTheAnimationHoldsIt() {
		Char c = Play.Level();
		c.animation.AddClip(new AnimationClip("idle staff", 1) { wrapMode = WrapMode.Loop }, "idle staff");
		c.weaponControl.PickupWeapon(Weapons.Staff);
		Engine.Frames(30);
		Assert.True(c.animation.IsPlaying("idle staff"));
		Assert.False(c.animation.IsPlaying("idle"));
		// Nunchucks have no idle variant added here, so plain idle is expected.
		c.weaponControl.PickupWeapon(Weapons.Nunchucks);
		Engine.Frames(30);
		Assert.True(c.animation.IsPlaying("idle"));
		Assert.False(c.animation.IsPlaying("idle staff"));
	}

	// Weapons

	[Fact]
	public void ShurikenDamagesAnOpponentAndNeverItsOwner() {
		// Each throw is owned by its thrower: the first flies right from the player toward the
		// goon at x = 6, the second from the goon at the player.
		Char c = Play.Level();
		Goon goon = GoonAt(new Vector3(6, 0, 0));
		float playerHealth = GameInfo.playerHealth;
		Shuriken thrown = ((GameObject)Object.Instantiate(c.projectiles.prefab_Shuriken)).GetComponent<Shuriken>();
		thrown.Launch(c.control.position + Vector3.up, Vector3.right, Vector3.zero, c.gameObject);
		Engine.Frames(40);
		Assert.True(goon.health < goon.startHealth);
		Assert.Equal(playerHealth, GameInfo.playerHealth);
		// The shuriken is expected to be destroyed on impact.
		Assert.True(thrown == null);

		float goonHealth = goon.health;
		thrown = ((GameObject)Object.Instantiate(c.projectiles.prefab_Shuriken)).GetComponent<Shuriken>();
		thrown.LaunchAt(goon.transform.position + Vector3.up, Vector3.left, Vector3.zero, goon.gameObject, c.control.position + Vector3.up);
		Engine.Frames(40);
		Assert.Equal(goonHealth, goon.health);
		Assert.True(GameInfo.playerHealth < playerHealth);
	}

	[Fact]
	public void MeleeColliderHitsOnlyWhileLethal() {
		Char c = Play.Level();
		Goon goon = GoonAt(Utils.Find(c.gameObject, "RightHandCollider").transform.position);
		Engine.Key(KeyCode.Z, true);
		Engine.Frames(3);
		Engine.Key(KeyCode.Z, false);
		// The hand overlaps the goon from the start, yet no damage is expected until the swing
		// turns lethal.
		Assert.Equal(goon.startHealth, goon.health);
		Engine.Frames(30);
		Assert.True(goon.health < goon.startHealth);
	}

	// Cameras

	[Fact]
	public void CameraCrossFadeEndsOnTheNewScriptsPose() {
		Restart.Game();
		CameraControl control = new GameObject("CamControl", typeof(Camera), typeof(CameraControl)).GetComponent<CameraControl>();
		FrozenCam from = new GameObject("From", typeof(FrozenCam)).GetComponent<FrozenCam>();
		FrozenCam to = new GameObject("To", typeof(FrozenCam)).GetComponent<FrozenCam>();
		to.transform.position = new Vector3(4, 2, -6);
		to.transform.rotation = Quaternion.Euler(0, 30, 0);
		control.HardCut(from, 1);
		control.CrossFade(to, 0.5f, 1, EasingType.easeInOut);
		Engine.Frames(15);
		Transform cam = control.affectedCamera.transform;
		// To sits at x = 4, so at 15 frames (0.25 s) the camera should be part-way; by 35 (about
		// 0.58 s) it should match To's pose.
		Assert.InRange(cam.position.x, 0.5f, 3.5f);
		Engine.Frames(20);
		Assert.True(cam.position == to.transform.position);
		Assert.True(cam.forward == to.transform.forward);
		Assert.True(new Bezier(Vector3.zero, Vector3.up, Vector3.right, to.transform.position).Evaluate(1) == to.transform.position);
	}
}
