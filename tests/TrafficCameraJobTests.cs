using System.Linq;
using UnityEngine;
using Xunit;

// E9, E10, C1–C5: the traffic level, its road, and the cameras, in the example's scenes, driven by keys.
public class TrafficCameraJobTests {
	// A level of the example, its objects built and not yet started when 'build' runs; the controls overlay not shown unless asked.
	static Char Level(string scene, System.Action build = null, bool controls = false) {
		// The restart empties the engine, so scenes are registered after it; registered before,
		// they would be wiped.
		Restart.Game();
		Scenes.Register();
		Application.LoadLevel("_Init");
		// One frame lets _Init load, so the object tagged Controls exists when it is looked up on
		// the next line.
		Engine.Frame();
		// Set before the level loads, this flag decides whether the controls overlay shows at its
		// start; most tests pass false, and only C4's third run asks for it.
		GameObject.FindWithTag("Controls").GetComponent<Controls>().showFromStart = controls;
		Application.LoadLevel(scene);
		Engine.Frame();
		// build runs after the scene's loading frame and before the frame that follows it, so
		// added objects start alongside the scene's own.
		if (build != null) build();
		Engine.Frame();
		return GameObject.FindWithTag("Char").GetComponent<Char>();
	}

	static TrafficControl Traffic() { return GameObject.FindWithTag("TrafficControl").GetComponent<TrafficControl>(); }

	static Transform Cam() { return GameObject.FindWithTag("MainCamera").transform; }

	// A key held for some frames, then one frame released, as the example's "key" command.
	static void Key(KeyCode key, int frames) {
		Engine.Key(key, true);
		Engine.Frames(frames);
		Engine.Key(key, false);
		Engine.Frame();
	}

	// Jump mode: Space with a sideways key (Right is toward -z, Left toward +z) carries the player to the other lane.
	static void JumpAcross(KeyCode side) {
		// The side key stays down through the Space press and 20 frames more, 9 + 20 + 60 = 89
		// frames for the whole hop.
		Engine.Key(side, true);
		Key(KeyCode.Space, 8);
		Engine.Frames(20);
		Engine.Key(side, false);
		Engine.Frames(60);
	}

	/// <summary>
	/// The trigger's extent comes from localScale, so size is the zone's full width, height and
	/// depth around pos.
	/// </summary>
	static GameObject Zone(string name, Vector3 pos, Vector3 size) {
		GameObject g = new GameObject(name);
		g.AddComponent<BoxCollider>().isTrigger = true;
		g.transform.position = pos;
		g.transform.localScale = size;
		return g;
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance) {
		// Compares by distance, not per axis, so one tolerance bounds the whole offset.
		Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", was " + actual);
	}

	// E9

	[Fact]
	public void E9_TrafficLevel_LanesLineUp_JumpsAcross_WaveModeUntilTheWaveIsGone_TheLastVehicleCrashesIntoTheNextLevel() {
		Char c = Level("Level_Traffic");
		TrafficControl tc = Traffic();
		Transform ground = c.groundControl.transform;
		// The level starts on vehicle 0 with movement locked; after 200 frames it is unlocked and
		// Right points toward -z (jump mode).
		Assert.Same(tc.vehicleSequence[0], tc.currentVehicle);
		Assert.False(c.controls.allowMovement);
		Engine.Frames(200);
		Assert.True(c.controls.allowMovement);
		Assert.Equal(-Vector3.forward, c.axes.x);

		JumpAcross(KeyCode.RightArrow);
		WaveVehicle waveVehicle = (WaveVehicle)tc.vehicleSequence[1];
		Assert.Same(waveVehicle, tc.currentVehicle);
		// On the wave vehicle the player is parented to it, in 2D mode with Right along +x.
		Assert.Same(waveVehicle.transform, c.transform.parent);
		Assert.Equal(Vector3.right, c.axes.x);
		Assert.Equal(CharGroundControl.Mode._2D, c.groundControl.mode);
		Goon goon = waveVehicle.GetComponentInChildren<Goon>();
		Assert.NotNull(goon);
		Engine.Frames(60);
		Assert.Equal(Vector3.right, c.axes.x);
		// Landed behind the goon: walk at it and punch until it is beaten.
		Engine.Key(KeyCode.RightArrow, true);
		// Up to 150 rounds of 6 frames each; `goon` turns false as soon as the goon is destroyed,
		// which ends the loop early.
		for (int i = 0; i < 150 && goon; i++) Key(KeyCode.Z, 5);
		Engine.Key(KeyCode.RightArrow, false);
		// `== null` is used because a destroyed Unity object compares equal to null while the C#
		// reference is still set.
		Assert.True(goon == null);
		Assert.Equal(1, Scoring.instance.kills);
		Assert.True(c.player.alive);
		Engine.Frames(120);
		// Once the wave is gone, the ground control settles at z = -4, checked to 2 decimals.
		Assert.True(waveVehicle.wave == null);
		Assert.Equal(-4f, ground.position.z, 2);
		Engine.Frames(240);
		// Back in jump mode, the player must stand within 1.5 in x of the next vehicle's end
		// position to jump again.
		Assert.Equal(-Vector3.forward, c.axes.x);
		Assert.Equal(CharGroundControl.Mode._3D, c.groundControl.mode);
		Assert.InRange(ground.position.x - tc.nextVehicle.endPosition.x, -1.5f, 1.5f);

		JumpAcross(KeyCode.LeftArrow);
		Assert.Same(tc.vehicleSequence[2], tc.currentVehicle);
		Engine.Frames(240);
		JumpAcross(KeyCode.RightArrow);
		Assert.Same(tc.vehicleSequence[3], tc.currentVehicle);
		// Vehicle 3 is the last in the sequence: there is no next vehicle, and the crash kills the
		// player.
		Assert.Null(tc.nextVehicle);
		Assert.False(c.player.alive);
		// The next level loads only after a delay: still Level_Traffic at this point, Level_1
		// after 180 more frames.
		Assert.Equal("Level_Traffic", Application.loadedLevelName);
		Engine.Frames(180);
		Assert.Equal("Level_1", Application.loadedLevelName);
	}

	[Fact]
	public void E9_AVehicleOffTheSequence_LeadsToTheNearestSequenceVehicleInX_WithinSixInZ() {
		Level("Level_Traffic");
		TrafficControl tc = Traffic();
		GameObject stray = new GameObject("Stray", typeof(BoxCollider));
		// With the stray at z = -1, the lookup picks sequence vehicle 3; moved to z = 3, it picks
		// vehicle 2.
		stray.transform.position = new Vector3(27, 0, -1);
		WalkableVehicle v = stray.AddComponent<WalkableVehicle>();
		tc.SetActiveVehicle(v);
		Assert.Same(tc.vehicleSequence[3], tc.nextVehicle);
		stray.transform.position = new Vector3(27, 0, 3);
		// Activating vehicle 0 and then the stray again runs the lookup anew with the stray's new
		// position.
		tc.SetActiveVehicle(tc.vehicleSequence[0]);
		tc.SetActiveVehicle(v);
		Assert.Same(tc.vehicleSequence[2], tc.nextVehicle);
	}

	[Fact]
	public void E9_OnTheSecondToLastVehicle_TheTrafficCameraAimsAtTheFinalTarget_AndBackElsewhere() {
		Level("Level_Traffic");
		TrafficControl tc = Traffic();
		Engine.Frames(130);
		// Index 2 is the second-to-last of the four sequence vehicles, 0 to 3.
		tc.SetActiveVehicle(tc.vehicleSequence[2]);
		Engine.Frames(160);
		Assert.Equal(tc.finalCameraTarget, tc.trafficCameraScript.lookAt);
		tc.SetActiveVehicle(tc.vehicleSequence[0]);
		Engine.Frames(160);
		Assert.Equal(tc.trafficCameraScript.defaultLookAt, tc.trafficCameraScript.lookAt);
	}

	[Fact]
	public void E9_ReachingTheLastVehicleDead_NeitherCrashesNorLoadsTheNextLevel() {
		Char c = Level("Level_Traffic");
		TrafficControl tc = Traffic();
		// Even with cantDie set, the scene is still Level_Traffic 240 frames after vehicle 3 is
		// made active. In E9's full run, by contrast, Level_1 loads 180 frames after the crash.
		c.player.cantDie = true;
		tc.SetActiveVehicle(tc.vehicleSequence[3]);
		Engine.Frames(240);
		Assert.Equal("Level_Traffic", Application.loadedLevelName);
	}

	// E10

	[Fact]
	public void E10_Road_ScrollsAndRenews_OncomingCarsDrivePerLane_WheelsSpinBySpeed() {
		WheelRotator wheel = null;
		Level("Level_Traffic", () => {
			// Created in build, so the wheel exists from the level's first running frame, at x =
			// 10 where the road is.
			wheel = new GameObject("Wheel", typeof(MeshRenderer)).AddComponent<WheelRotator>();
			wheel.transform.position = new Vector3(10, 0.5f, 4);
		});
		RoadManager road = GameObject.FindWithTag("RoadManager").GetComponent<RoadManager>();
		RoadSegment[] segments = road.GetComponentsInChildren<RoadSegment>();
		float first = segments[0].transform.position.x;
		Engine.Frames(60);
		// After 60 frames (1 s), the first segment has moved back by road.speed, so speed is in
		// units per second.
		Assert.Equal(first - road.speed, segments[0].transform.position.x, 1);
		Engine.Frames(300);
		// After 360 frames the first segment has been destroyed and replaced, while the count
		// stays at visibleSegments.
		Assert.True(segments[0] == null);
		float[] xs = road.GetComponentsInChildren<RoadSegment>().Select(s => s.transform.position.x).ToArray();
		Assert.Equal(road.visibleSegments, xs.Length);
		// Zip pairs each x with the one before it: for xs 0, 10, 20 the gaps are 10 and 10, each
		// compared with segmentLenght. This relies on the children coming back in order of x.
		Assert.All(xs.Skip(1).Zip(xs, (b, a) => b - a), d => Assert.Equal(road.segmentLenght, d, 1));

		OpposingLane lane = road.opposingLanes[0];
		OpposingTraffic[] cars = road.GetComponentsInChildren<OpposingTraffic>();
		Assert.NotEmpty(cars);
		Assert.All(cars, car => Assert.Equal(lane.offsetZ, car.transform.position.z));
		// Every oncoming car faces -x and stays at its lane's z offset.
		Assert.All(cars, car => Near(Vector3.left, car.transform.forward, 1e-4f));
		Transform newest = cars.OrderBy(car => car.transform.position.x).Last().transform;
		float x = newest.position.x;
		Engine.Frame();
		// Per frame, a car moves by the road's speed plus its lane's own speed: for example, (10 +
		// 5) / 60 = 0.25 units.
		Assert.Equal(x - (road.speed + lane.speed) * Time.deltaTime, newest.position.x, 3);

		Vector3 before = wheel.transform.up;
		Engine.Frame();
		// Degrees per frame are distance / π × 360, as for a wheel of diameter 1: for example,
		// speed 10 at 1/60 s gives about 19.1°.
		float degrees = road.speed / Mathf.PI * 360 * Time.deltaTime;
		Assert.Equal(degrees, Vector3.Angle(before, wheel.transform.up), 1);
		// Moved far down the road to x = 200, the wheel hides its renderer and stops turning; 2
		// frames let it notice before up is sampled.
		wheel.transform.position = new Vector3(200, 0.5f, 4);
		Engine.Frames(2);
		before = wheel.transform.up;
		Engine.Frame();
		Assert.False(wheel.renderer.enabled);
		Assert.Equal(before, wheel.transform.up);
	}

	[Fact]
	public void E10_EachRoadSegment_TakesTheRotationOfTheSegmentItIsMadeFrom() {
		Level("Level_Traffic", () => {
			RoadManager rm = GameObject.FindWithTag("RoadManager").GetComponent<RoadManager>();
			GameObject straight = new GameObject("Straight"), turned = new GameObject("Turned");
			turned.transform.rotation = Quaternion.Euler(0, 90, 0);
			// Two source segments, one turned 90° about y, that the road manager builds from.
			rm.roadSegments = new[] { Engine.Prefab(straight), Engine.Prefab(turned) };
		});
		RoadSegment[] segments = GameObject.FindWithTag("RoadManager").GetComponentsInChildren<RoadSegment>();
		Assert.Contains(segments, s => s.name.StartsWith("Turned"));
		Assert.Contains(segments, s => s.name.StartsWith("Straight"));
		// Copies are matched by the start of their names, and each must keep its source's y
		// rotation (90 or 0) to 3 decimals.
		Assert.All(segments, s => Assert.Equal(s.name.StartsWith("Turned") ? 90f : 0f, s.transform.eulerAngles.y, 3));
	}

	// C1

	[Fact]
	public void C1_FollowCamera_KeepsItsDistanceBehindThePlayer_AddingZoomAndOffset() {
		// The level's wave is destroyed in build, so no goon gets in the player's way.
		Char c = Level("Level_1", () => Object.Destroy(GameObject.Find("Wave")));
		CameraControl control = GameObject.FindWithTag("CameraControl").GetComponent<CameraControl>();
		c.camDirector.zoomControl.SetZoom(0, 0.2f, true);
		Key(KeyCode.RightArrow, 60);
		Engine.Frames(300);
		// The expected follow position is heightOffset above the player and distToChar back along
		// -z, with zoom at 0 and no offset.
		Vector3 behind = c.control.position + new Vector3(0, control.heightOffset, -control.distToChar);
		Transform cam = Cam();
		Near(behind, cam.position, 0.05f);
		Assert.True(Vector3.Angle(cam.forward, c.control.position - cam.position) < 5);
		c.camDirector.zoomControl.SetZoom(-3, 0.2f, true);
		c.camDirector.offset.SetOffset(new Vector3(2, 0, 0), 0.2f, true);
		Engine.Frames(240);
		// Zoom -3 moves the camera 3 back along its own forward, and the offset (2, 0, 0) is added
		// in the camera's own axes.
		Near(behind + cam.forward * -3 + Quaternion.LookRotation(cam.forward) * new Vector3(2, 0, 0), cam.position, 0.1f);
	}

	// C2

	[Fact]
	public void C2_ZoomZone_ZoomsAndOffsetsWhileInside_HoldsOffOtherZooms_ResetsOnLeaving() {
		ZoomPoint zone = null;
		Char c = Level("Level_1", () => {
			// The zone spans x 3 to 5, and oneTime off keeps it working on every entry.
			zone = Zone("ZoomPoint", new Vector3(4, 1, 0), new Vector3(2, 2, 4)).AddComponent<ZoomPoint>();
			zone.oneTime = false;
			zone.offset = new Vector3(0, 2, 0);
		});
		CamZoom zoom = c.camDirector.zoomControl;
		Key(KeyCode.RightArrow, 40);
		// Inside the zone, its zoom of -5 holds and other SetZoom calls are ignored (checked on
		// the next lines).
		Assert.Equal(-5f, zoom.currentZoom);
		Assert.Equal(new Vector3(0, 2, 0), c.camDirector.offset.currentOffset);
		zoom.SetZoom(1, 1);
		Assert.Equal(-5f, zoom.currentZoom);
		// 61 more frames carry the player out. Leaving resets zoom to 0 and turns the offset off,
		// after which SetZoom works again.
		Key(KeyCode.RightArrow, 60);
		Assert.Equal(0f, zoom.currentZoom);
		Assert.False(c.camDirector.offset.active);
		zoom.SetZoom(1, 1);
		Assert.Equal(1f, zoom.currentZoom);
	}

	// C3

	[Fact]
	public void C3_FixedCamZone_CrossFadesToItsCamera_AndBackInItsFadeOutTime_AndToItAgainOnReentry() {
		FixedCamPoint point = null;
		Char c = Level("Level_1", () => {
			FixedCam cam = new GameObject("FixedCam").AddComponent<FixedCam>();
			cam.transform.position = new Vector3(6, 4, -8);
			// The fixed camera stands at (6, 4, -8), and its zone spans x 3 to 7.
			point = Zone("FixedCamPoint", new Vector3(5, 1, 0), new Vector3(4, 2, 4)).AddComponent<FixedCamPoint>();
			point.oneTime = false;
			point.cam = cam;
		});
		c.camDirector.zoomControl.SetZoom(0, 0.2f, true);
		Key(KeyCode.RightArrow, 40);
		Assert.True(point.isActive);
		// fadeInTime converted to frames at 60 per second, plus 2 frames of slack for the fade to
		// finish.
		Engine.Frames((int)(point.fadeInTime * 60) + 2);
		Near(new Vector3(6, 4, -8), Cam().position, 0.05f);
		Engine.Frames(300);
		// The zone, not the player, is moved away, so leaving happens in one frame without
		// walking.
		point.transform.position = new Vector3(50, 1, 0);
		Engine.Frame();
		Assert.False(point.isActive);
		Engine.Frames((int)(point.fadeOutTime * 60) + 2);
		// PlayCam, under the player, marks where the follow camera would be, which is where the
		// fade-out must end.
		Vector3 behind = c.GetComponentInChildren<PlayCam>().transform.position;
		Near(behind, Cam().position, 0.05f);
		point.transform.position = new Vector3(5, 1, 0);
		Engine.Frames((int)(point.fadeInTime * 60) + 2);
		Assert.True(point.isActive);
		Near(new Vector3(6, 4, -8), Cam().position, 0.05f);
	}

	// C4

	[Fact]
	public void C4_IntroPan_MovesTheCameraFromItsStartToItsEnd_ThenTheTrafficCameraFollowsItsBezier() {
		Char c = Level("Level_Traffic");
		PanManager pans = GameObject.FindWithTag("PanManager").GetComponent<PanManager>();
		CamPan pan = pans.camPans[0];
		Assert.True(pans.isPanning);
		Engine.Frames(58);
		// 58 frames into the intro pan the camera is within 1 of the midpoint between the pan's
		// two ends.
		Near((pan.transA.position + pan.transB.position) / 2, Cam().position, 1);
		Engine.Frames(70);
		Assert.False(pans.isPanning);
		Engine.Frames(200);
		TrafficCam traffic = Traffic().trafficCameraScript;
		Vector3 ground = c.groundControl.transform.position;
		// The traffic camera sits at the ground's x and z plus positionOffset, with
		// positionOffset.y as its absolute height.
		Near(new Vector3(ground.x + traffic.positionOffset.x, traffic.positionOffset.y, ground.z + traffic.positionOffset.z), Cam().position, 1.5f);
	}

	[Fact]
	public void C4_AKeySkipsAnInterruptablePan_NotAnotherOne_NorAPressWhileTheControlsListPausesIt() {
		Level("Level_Traffic");
		PanManager pans = GameObject.FindWithTag("PanManager").GetComponent<PanManager>();
		Engine.Frames(10);
		// Space at frame 10 ends an interruptible pan: no pan is running 40 frames later.
		Key(KeyCode.Space, 1);
		Engine.Frames(40);
		Assert.False(pans.isPanning);

		// interuptAble is cleared in build, before the pan starts, so Space must leave that pan
		// running.
		Level("Level_Traffic", () => GameObject.FindWithTag("PanManager").GetComponent<PanManager>().camPans[0].interuptAble = false);
		pans = GameObject.FindWithTag("PanManager").GetComponent<PanManager>();
		Engine.Frames(10);
		Key(KeyCode.Space, 1);
		Engine.Frames(40);
		Assert.True(pans.isPanning);

		// The controls list, shown at the level's start, pauses the pan: a key while it is up and the click that closes it don't skip it.
		Level("Level_Traffic", null, true);
		pans = GameObject.FindWithTag("PanManager").GetComponent<PanManager>();
		CamPan pan = pans.camPans[0];
		Engine.Frames(30);
		Key(KeyCode.Z, 1);
		// A time scale of 0 shows the overlay has paused the game. The pan, paused too, is still
		// near its midpoint once the click closes the overlay.
		Assert.Equal(0, Time.timeScale);
		Play.Click("PAUSE_CONTINUE", 40);
		Assert.True(pans.isPanning);
		Near((pan.transA.position + pan.transB.position) / 2, Cam().position, 1);
	}

	// C5

	// Test's own view of a camera's pass: what the shadow's renderer is while the camera renders.
	class RenderSpy : MonoBehaviour {
		public Renderer watched;
		public bool shownWhileRendering;
		/// <summary>
		/// Runs just before its camera renders, so it records whether the blob is shown during that
		/// camera's pass.
		/// </summary>
		void OnPreRender() { shownWhileRendering = watched.enabled; }
	}

	[Fact]
	public void C5_CharacterShadow_FollowsThePlayer_ProjectsDown_ShowsOnlyDuringItsCamerasPass() {
		Renderer blob = null;
		RenderSpy spy = null;
		Transform projector = null;
		Char c = Level("Level_1", () => {
			GameObject shadow = GameObject.FindWithTag("ShadowSystem");
			blob = new GameObject("Blob", typeof(MeshRenderer)).renderer;
			blob.transform.parent = shadow.transform;
			projector = new GameObject("Projector", typeof(ShadowProjectorDown)).transform;
			projector.parent = shadow.transform;
			projector.localPosition = new Vector3(0, 3, 0);
			GameObject cam = new GameObject("ShadowPass", typeof(Camera));
			// CharacterShadowHelper goes on a backdrop under the shadow system, with the
			// ShadowPass camera as the only camera added here.
			new GameObject("Backdrop", typeof(MeshRenderer), typeof(CharacterShadowHelper)).transform.parent = shadow.transform;
			spy = cam.AddComponent<RenderSpy>();
			spy.watched = blob;
		});
		Key(KeyCode.RightArrow, 30);
		Engine.Frames(10);
		Transform ground = c.groundControl.transform;
		// The shadow system sits on the ground control, and the projector 3 above it points
		// straight down.
		Assert.Equal(ground.position, GameObject.FindWithTag("ShadowSystem").transform.position);
		Assert.Equal(ground.position + new Vector3(0, 3, 0), projector.position);
		Near(Vector3.down, projector.forward, 1e-4f);
		// The blob is shown while the shadow camera renders and hidden again outside that pass.
		Assert.True(spy.shownWhileRendering);
		Assert.False(blob.enabled);
	}
}
