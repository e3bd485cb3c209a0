/*
 * Checks four behaviours by stepping the scene one frame at a time. A trigger platform parents a
 * kinematic rider and later lets it go. A child trigger relays its enter and exit events to
 * another object. PlayAnim plays a clip at a set speed. Camera fading acts only on one layer. Each
 * test starts from Restart.Game or a loaded level, builds objects with Box and Rider, advances
 * with Engine.Frame or Engine.Frames, then reads transform parents, positions, animation states or
 * renderer materials.
 */
using UnityEngine;
using Xunit;

// E8, C5 and the helpers that rest on the stand-in's physics and animation: MovingPlatformParenting, CollisionForward,
// PlayAnim, ObjectFading's layer-masked raycast.
public class PhysicsAnimationTests {
	/// <summary>
	/// A null tag leaves the object's default tag. The size is set on the collider rather than the
	/// transform, so the object keeps unit scale.
	/// </summary>
	static GameObject Box(string name, string tag, Vector3 at, Vector3 size, bool trigger) {
		GameObject g = new GameObject(name);
		if (tag != null) g.tag = tag;
		g.transform.position = at;
		BoxCollider c = g.AddComponent<BoxCollider>();
		c.size = size;
		c.isTrigger = trigger;
		return g;
	}

	// A rider as the game's bodies are: a collider with a kinematic Rigidbody.
	static GameObject Rider(string tag, Vector3 at) {
		GameObject g = Box(tag, tag, at, new Vector3(1, 2, 1), false);
		g.AddComponent<Rigidbody>().isKinematic = true;
		return g;
	}

	// E8
	[Fact]
	public void E8_MovingPlatform_CarriesThePlayerStandingOnIt_AndLetsHimGoAfterHeLeaves() {
		Restart.Game();
		GameObject platform = Box("Platform", null, Vector3.zero, new Vector3(4, 1, 4), true);
		platform.AddComponent<MovingPlatformParenting>();
		GameObject player = Rider("Player", new Vector3(0, 1, 0));
		// The rider's collider spans y 0 to 2 and the platform's spans y -0.5 to 0.5, so the two
		// overlap by half a unit before the parent is read.
		Engine.Frames(2);
		Assert.Same(platform.transform, player.transform.parent);
		for (int i = 0; i < 10; i++) {
			platform.transform.position += new Vector3(0.1f, 0, 0);
			Engine.Frame();
		}
		// Ten steps of 0.1 carry the platform to x 1, and a parented rider that started at x 0
		// must follow it to x 1.
		Assert.Equal(1f, player.transform.position.x, 3);
		player.transform.position = new Vector3(10, 1, 0);
		// At x 10 the rider is clear of the 4-wide platform. After these frames it must be
		// unparented with its world position unchanged.
		Engine.Frames(45);
		Assert.Null(player.transform.parent);
		Assert.Equal(new Vector3(10, 1, 0), player.transform.position);
	}

	[Fact]
	public void CollisionForward_RelaysTriggerEnterAndExit_ToItsTarget() {
		Restart.Game();
		GameObject lift = new GameObject("Lift");
		lift.AddComponent<MovingPlatformParenting>();
		GameObject zone = Box("Zone", null, Vector3.zero, new Vector3(4, 1, 4), true);
		zone.transform.parent = lift.transform;
		// The lift has no collider of its own, so parenting the goon to it depends on the zone
		// relaying its trigger events.
		zone.AddComponent<CollisionForward>().forwardTo = lift;
		GameObject goon = Rider("Enemy", new Vector3(0, 1, 0));
		Engine.Frame();
		Assert.Same(lift.transform, goon.transform.parent);
		goon.transform.position = new Vector3(10, 1, 0);
		Engine.Frame();
		Assert.Null(goon.transform.parent);
	}

	[Fact]
	public void AnimPlayer_PlaysItsClipAtItsSpeed_ToTheEnd() {
		Restart.Game();
		GameObject g = new GameObject("Turntable");
		Animation a = g.AddComponent<Animation>();
		a.AddClip(new AnimationClip("spin", 1f) { wrapMode = WrapMode.Once }, "spin");
		PlayAnim p = g.AddComponent<PlayAnim>();
		p.anim = "spin";
		// The clip is 1 s long and plays at speed 2, so 15 frames are expected to land near the
		// halfway point. WrapMode.Once lets the later check find it held at normalized time 1 with
		// full weight.
		p.speed = 2;
		p.fadeInTime = 0.1f;
		Engine.Frames(15);
		Assert.True(a.IsPlaying("spin"));
		Assert.InRange(a["spin"].normalizedTime, 0.45f, 0.55f);
		Engine.Frames(30);
		Assert.Equal(1f, a["spin"].normalizedTime);
		Assert.Equal(1f, a["spin"].weight);
	}

	// C5: the follow camera fades only the colliders on the CameraOccluder layer between it and the player, back once clear.
	[Fact]
	public void C5_ObjectFading_FadesOnlyTheOccludersOnItsLayer() {
		Char player = Play.LevelWithoutOverlay();
		CameraControl control = GameObject.FindWithTag("CameraControl").GetComponent<CameraControl>();
		// The fading component is added to the camera and assigned to CameraControl.fading. Its
		// transparent material supplies the shader the faded wall must end up with.
		ObjectFading fading = control.fading = control.affectedCamera.gameObject.AddComponent<ObjectFading>();
		fading.transparentMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "fade" };
		Vector3 between = (control.affectedCamera.transform.position + player.control.position) / 2;
		Material brick = new Material(Shader.Find("Diffuse")) { name = "brick" };
		// Both boxes sit near the midpoint between camera and player, the pillar one unit further
		// along z. Only the wall is put on the CameraOccluder layer.
		GameObject wall = Box("Wall", null, between, Vector3.one, false), pillar = Box("Pillar", null, between + new Vector3(0, 0, 1), Vector3.one, false);
		wall.layer = LayerMask.NameToLayer("CameraOccluder");
		wall.AddComponent<MeshRenderer>().sharedMaterial = brick;
		pillar.AddComponent<MeshRenderer>().sharedMaterial = brick;
		Engine.Frames(15);
		Material faded = wall.GetComponent<Renderer>().sharedMaterial;
		Assert.Same(fading.transparentMaterial.shader, faded.shader);
		// The faded copy is expected to carry an alpha of 0.2.
		Assert.Equal(0.2f, faded.color.a, 3);
		Assert.Same(brick, pillar.GetComponent<Renderer>().sharedMaterial);
		// Lifting the wall 20 units clears the line of sight, so its original shared material must
		// come back.
		wall.transform.position += new Vector3(0, 20, 0);
		Engine.Frames(15);
		Assert.Same(brick, wall.GetComponent<Renderer>().sharedMaterial);
	}
}
