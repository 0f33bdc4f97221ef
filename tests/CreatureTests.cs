/*
 * Drives creature motion, IK, animation and sound components frame by frame on the test engine,
 * and checks poses, positions, animator parameters and playing audio. Rigs are assembled from
 * empty GameObjects made by Make, with private fields filled through Engine.SetField, and are
 * usually activated only once every part is in place. Animate reproduces an Animator that resets
 * bones to their first-seen local rotation before each frame, so procedural bends are measured
 * against a fixed pose instead of piling up. Walk applies root motion by hand from the Speed and
 * Direction parameters. animatedPose is per-instance state, kept across all Animate calls within
 * one test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class CreatureTests : EngineTest
{
	/// <summary>
	/// One frame at 60 fps. It is the step used by Walk, by the circling wall and by the smoothing
	/// test.
	/// </summary>
	const float Dt = 1f / 60f;

	static GameObject Make(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = Host.Make(name, parent);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static float Yaw(Transform t) { return Yaw(t.rotation); }

	/// <summary>
	/// Heading around the y axis in degrees: 0 along +z and 90 along +x. Example: a forward of (1,
	/// 0, 1) gives 45.
	/// </summary>
	static float Yaw(Quaternion q) { Vector3 f = q * Vector3.forward; return Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg; }

	/// <summary>
	/// DeltaAngle maps 350 to -10, so the sign shows the direction of the bend, with positive
	/// meaning rightward.
	/// </summary>
	static float LocalYaw(Transform t) { return Mathf.DeltaAngle(0, t.localEulerAngles.y); }

	static BoxCollider Box(float x, float y, float z, float size = 4)
	{
		// The box has no parent and is placed at a world position.
		GameObject go = Make("Obstacle", null, x, y, z);
		var box = go.AddComponent<BoxCollider>();
		box.size = Vector3.one * size;
		go.SetActive(true);
		return box;
	}

	/// <summary>
	/// One second of mono audio at 44100 Hz. Only the name and length matter to the tests.
	/// </summary>
	static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

	/// <summary>A dino rig: pelvis (movement reference) with two spine bones, a two-node tail and a two-node neck;
	/// bones gives spine, tail and neck. A TargetFollower gets its FollowSpineWalker for tail and neck.</summary>
	static GameObject Dino<T>(out T follower, out Transform[] bones) where T : MonoBehaviour
	{
		GameObject root = Make("Dino", null);
		root.AddComponent<Animator>();
		follower = root.AddComponent<T>();
		Transform pelvis = Make("Pelvis", root.transform, 0, 1, 0).transform;
		Transform spine1 = Make("Spine1", pelvis, 0, 0, 1).transform;
		Transform spine2 = Make("Spine2", spine1, 0, 0, 1).transform;
		Transform tail = Make("Tail1", pelvis, 0, 0, -1).transform;
		Transform neck = Make("Neck1", spine2, 0, 0.5f, 1).transform;
		Engine.SetField(follower, "movementReference", pelvis.gameObject);
		Engine.SetField(follower, "spines", new[] { pelvis, spine1, spine2 });
		// FreerangeFollower holds the tail and neck fields itself, so only the other follower
		// types get a separate FollowSpineWalker.
		object springs = follower is FreerangeFollower ? (object)follower : root.AddComponent<FollowSpineWalker>();
		Engine.SetField(springs, "tailNodes", new[] { tail, Make("Tail2", tail, 0, 0, -1).transform });
		Engine.SetField(springs, "neckNodes", new[] { neck, Make("Neck2", neck, 0, 0.5f, 1).transform });
		// bones[0] is Spine1, bones[1] is the first tail node, and bones[2] is the first neck
		// node.
		bones = new[] { spine1, tail, neck };
		return root;
	}

	/// <summary>
	/// Keyed by bone. The first rotation seen for a bone stays its animated pose for the rest of
	/// the test.
	/// </summary>
	readonly Dictionary<Transform, Quaternion> animatedPose = new Dictionary<Transform, Quaternion>();

	/// <summary>Frames as Unity's Animator runs them: each frame the bones start from their animated pose (the first one seen).</summary>
	void Animate(GameObject root, int frames, Action<int> beforeFrame = null)
	{
		Transform[] bones = root.GetComponentsInChildren<Transform>(true);
		foreach (Transform b in bones) if (!animatedPose.ContainsKey(b)) animatedPose[b] = b.localRotation;
		for (int i = 0; i < frames; i++)
		{
			if (beforeFrame != null) beforeFrame(i);
			// The root is not reset, so the body's own turning and movement carry over between
			// frames.
			foreach (Transform b in bones) if (b != root.transform) b.localRotation = animatedPose[b];
			Engine.Frame();
		}
	}

	[Fact]
	public void FreerangeFollowerSteersTowardItsTargetAndBendsSpineTailAndNeck()
	{
		GameObject dino = Dino(out FreerangeFollower follower, out Transform[] bones);
		// The target at (1000, 0, 1000) lies 45 degrees to the right of the dino's start heading.
		follower.target = Make("Target", null, 1000, 0, 1000).transform;
		dino.SetActive(true);
		Animator animator = dino.GetComponent<Animator>();
		float maxSteer = 0;
		// SteerAngle is sampled before each frame, so the maximum reflects the frame that has just
		// run.
		Animate(dino, 90, i => maxSteer = Mathf.Max(maxSteer, follower.SteerAngle));

		// After 90 frames the dino is still turning, somewhere between 10 and 40 degrees. Later it
		// settles at 45, and animator.speed rises from under 0.55 * 2 to exactly 1.1.
		Assert.InRange(Yaw(dino.transform), 10f, 40f);
		Assert.InRange(maxSteer, 20f, 50.01f);
		Assert.InRange(animator.speed, 0.55f * 1.5f, 0.55f * 1.99f);
		// In this right turn the spine and tail bend to negative local yaw and the neck to
		// positive.
		Assert.True(LocalYaw(bones[0]) < -1f, "spine bends against the turn");
		Assert.True(LocalYaw(bones[1]) < -0.1f, "tail swings out of the turn");
		Assert.True(LocalYaw(bones[2]) > 0.1f, "neck leads into the turn");

		Animate(dino, 600, i => Assert.InRange(Mathf.Abs(follower.SteerAngle), 0f, 50.01f));
		Assert.Equal(45f, Yaw(dino.transform), 0);
		Assert.Equal(0.55f * 2f, animator.speed, 3);
		Assert.True(dino.transform.position.x > 5f && dino.transform.position.z > 5f);
	}

	[Theory]
	[InlineData(false, false, 0)]
	[InlineData(true, false, 1)]
	[InlineData(true, true, -1)]
	public void FreerangeFollowerAvoidsWhatIsAhead(bool blockedAhead, bool blockedFrontRight, int turn)
	{
		GameObject dino = Dino(out FreerangeFollower follower, out _);
		follower.target = Make("Target", null, 0, 0, 1000).transform;
		// A 4-unit box at z 26 blocks the straight path. A second box to the front right leaves
		// only the left side open, so turn becomes -1.
		if (blockedAhead) Box(0, 0, 26);
		if (blockedFrontRight) Box(26, 0, 26);
		dino.SetActive(true);
		Animate(dino, 60);

		float yaw = Yaw(dino.transform);
		if (turn == 0) Assert.Equal(0f, yaw, 3);
		else Assert.True(turn * yaw > 5f, "yaw " + yaw);
	}

	/// <summary>A player at (0, 1, 0) turned to yaw, with a TargetProvider and an Enviroment wall 40 ahead, and an inactive
	/// TargetFollower dino following the provider's point, which lies halfway to the wall.</summary>
	static GameObject FollowerDino(float yaw, out TargetProvider provider, out BoxCollider wall, out Transform[] bones)
	{
		int env = LayerMask.NameToLayer("Enviroment");
		GameObject player = Make("Player", null, 0, 1, 0);
		player.transform.rotation = Quaternion.Euler(0, yaw, 0);
		wall = Box(0, 0, 0);
		wall.gameObject.layer = env;
		wall.transform.rotation = player.transform.rotation;
		// For yaw 90 the wall centre is at (40, 1, 0). Its near face is at 38, so the provider's
		// halfway point is (19, 1, 0), which the next test checks.
		wall.transform.position = player.transform.rotation * new Vector3(0, 1, 40);
		provider = player.AddComponent<TargetProvider>();
		Engine.SetField(provider, "Player", player.transform);
		Engine.SetField(provider, "LookAtPivot", player.transform);
		Engine.SetField(provider, "enviromentLayer", (LayerMask)(1 << env));
		player.SetActive(true);
		GameObject dino = Dino(out TargetFollower follower, out bones);
		Engine.SetField(follower, "targetProvider", provider);
		Engine.SetField(follower, "enviromentLayer", (LayerMask)(1 << env));
		return dino;
	}

	[Fact]
	public void TargetFollowerWalksToTheProvidersPointWithSwingingTail()
	{
		GameObject dino = FollowerDino(90, out TargetProvider provider, out BoxCollider wall, out Transform[] bones);
		// The dino starts 10 behind the player, so it has to turn toward the point ahead.
		dino.transform.position = new Vector3(0, 0, -10);
		dino.SetActive(true);
		float tail = 0, neck = 0;
		// The most negative tail yaw and the most positive neck yaw over the walk are kept.
		Animate(dino, 120, i => { tail = Mathf.Min(tail, LocalYaw(bones[1])); neck = Mathf.Max(neck, LocalYaw(bones[2])); });

		Assert.True(Vector3.Distance(new Vector3(19, 1, 0), provider.Position) < 0.05f, "halfway to the wall: " + provider.Position);
		Assert.True(tail < -1f && neck > 1f, "tail " + tail + ", neck " + neck);
		float closest = float.MaxValue;
		// The dino's position is compared with the point on the ground, because the provider's
		// point lies 1 above it.
		Animate(dino, 600, i => closest = Mathf.Min(closest, Vector3.Distance(dino.transform.position, new Vector3(19, 0, 0))));
		Assert.True(closest < 0.5f, "came within " + closest);
	}

	[Fact]
	public void TargetFollowerKeepsTurningAfterAPointThatCirclesIt()
	{
		GameObject dino = FollowerDino(0, out TargetProvider provider, out BoxCollider wall, out Transform[] bones);
		Transform player = provider.transform;
		dino.SetActive(true);
		float farthest = 0;
		// The wall, and with it the point halfway to it, circles the player once every two minutes.
		Animate(dino, 3600, i =>
		{
			// The wall turns 3 degrees per second, so the 3600 frames cover half a circle.
			player.rotation = wall.transform.rotation = Quaternion.Euler(0, i * 3 * Dt, 0);
			wall.transform.position = player.rotation * new Vector3(0, 1, 40);
			// Distance is measured only after frame 1200, leaving the first 20 s for catching up.
			// The dino's position is raised by 1 to the height of the point.
			if (i > 1200) farthest = Mathf.Max(farthest, Vector3.Distance(dino.transform.position + Vector3.up, provider.Position));
		});
		Assert.True(farthest < 8f, "strayed " + farthest + " from the point");
	}

	[Fact]
	public void TargetFollowerAwayFromTheOriginMakesForTheFarWallWhenOneIsOnItsLeft()
	{
		GameObject dino = FollowerDino(0, out TargetProvider provider, out BoxCollider wall, out _);
		Vector3 away = new Vector3(300, 0, 0);
		provider.transform.position += away;
		wall.transform.position += away;
		// The side wall lies 5 to the left of the player and runs from z -20 to 40, 1 thick. The
		// dino starts 10 ahead of the player.
		BoxCollider left = Box(295, 1, 10);
		left.size = new Vector3(1, 4, 60);
		left.gameObject.layer = wall.gameObject.layer;
		dino.transform.position = away + new Vector3(0, 0, 10);
		dino.SetActive(true);
		float farthest = 0;
		Animate(dino, 1200, i => farthest = Mathf.Max(farthest, dino.transform.position.z));

		Assert.True(Vector3.Distance(away + new Vector3(0, 1, 19), provider.Position) < 0.05f, "halfway to the wall: " + provider.Position);
		// Reaching beyond z 30 takes the dino past the halfway point at z 19, toward the far wall.
		Assert.True(farthest > 30f, "came to " + farthest);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ASingleNodeNeckLeadsIntoTheTurn(bool freerange)
	{
		Transform[] bones;
		GameObject dino = freerange ? Dino(out FreerangeFollower _, out bones) : FollowerDino(90, out _, out _, out bones);
		if (freerange) dino.GetComponent<FreerangeFollower>().target = Make("Target", null, 1000, 0, 1000).transform;
		else dino.transform.position = new Vector3(0, 0, -10);
		// The neck is cut down to its first node, on whichever component holds neckNodes for this
		// rig.
		Engine.SetField(freerange ? (object)dino.GetComponent<FreerangeFollower>() : dino.GetComponent<FollowSpineWalker>(), "neckNodes", new[] { bones[2] });
		dino.SetActive(true);
		float neck = 0;
		Animate(dino, 120, i => neck = Mathf.Max(neck, LocalYaw(bones[2])));

		Assert.True(neck > 0.1f, "neck " + neck);
	}

	/// <summary>Frames with the Animator's root motion: Speed walks the walker forward, Direction turns it.</summary>
	static void Walk(MoveToTarget walker, float seconds, Action<Animator> afterFrame = null)
	{
		Transform t = walker.transform;
		Animator a = walker.GetComponent<Animator>();
		for (int i = 0; i < seconds * 60; i++)
		{
			Engine.Frame();
			// Direction turns the walker by 20 degrees per second, and Speed moves it 4 units per
			// second, both scaled by animator.speed and applied after the frame. Example: Speed 1
			// at animator speed 1 moves it 4/60 per frame.
			t.rotation = Quaternion.Euler(0, a.GetFloat("Direction") * 20 * Dt * a.speed, 0) * t.rotation;
			t.position += t.forward * (a.GetFloat("Speed") * 4 * Dt * a.speed);
			if (afterFrame != null) afterFrame(a);
		}
	}

	/// <summary>A walker heading +z from (0,0,z) toward a nav-mesh point, with a spline provider for paths.</summary>
	static MoveToTarget Walker(float z, Vector3 navTarget)
	{
		GameObject root = Make("Walker", null, 0, 0, z);
		var mover = root.AddComponent<MoveToTarget>();
		// Every layer except Triggers counts for hit detection.
		mover.hitDetectMask = ~(1 << LayerMask.NameToLayer("Triggers"));
		Make("Body", root.transform, 0, 1, 0).AddComponent<SphereCollider>();
		var nav = Make("NavTarget", root.transform).AddComponent<NavMeshTargetProvider>();
		Make("PathTarget", root.transform).AddComponent<SplineTargetProvider>();
		root.SetActive(true);
		// One frame runs before the nav target is set.
		Engine.Frame();
		Assert.True(nav.SetTargetPosition(navTarget));
		return mover;
	}

	[Fact]
	public void MoveToTargetWalksToTheNavTargetThenAlongAPathAndBack()
	{
		GameObject path = Make("Path", null);
		path.AddComponent<ForcePathTrigger>();
		// A 6 by 4 by 6 trigger box sits at the origin. The spline bulges to x 6 between z 0 and z
		// 30.
		Make("Trigger", path.transform).AddComponent<BoxCollider>().size = new Vector3(6, 4, 6);
		Transform spline = Make("Spline", path.transform).transform;
		spline.gameObject.AddComponent<Spline>();
		Make("N0", spline, 0, 0, 0).AddComponent<SplineNode>();
		Make("N1", spline, 6, 0, 15).AddComponent<SplineNode>();
		Make("N2", spline, 0, 0, 30).AddComponent<SplineNode>();
		path.SetActive(true);
		GameObject poi = Make("PointOfInterest", null, 50, 0, 0);
		poi.AddComponent<BoxCollider>();
		Make("Spot", poi.transform, -50, 0, 40);
		// The two spots lie at world (0, 0, 40) and (50, 0, 40). From the walker's start at (0, 0,
		// -15) the nearer one is (0, 0, 40), at 55 away.
		Make("Spot", poi.transform, 0, 0, 40);
		poi.AddComponent<PointOfInterestTrigger>();
		poi.SetActive(true);
		Engine.Frame();
		// Adding PointOfInterestTrigger has made its collider a trigger.
		Assert.True(poi.GetComponent<Collider>().isTrigger);

		MoveToTarget walker = Walker(-15, poi.GetComponent<PointOfInterestTrigger>().GetClosestTarget(new Vector3(0, 0, -15)));
		Vector3 pathStart = Vector3.zero, pathEnd = Vector3.zero;
		float maxX = 0;
		Walk(walker, 20, a =>
		{
			Vector3 p = walker.transform.position;
			// Before the spline the walker must stay on x 0. Its first spline frame is the path
			// start, near the trigger's edge at z -3. Its first frame back on the nav mesh is the
			// path end.
			if (walker.ProviderType == PathTargetProviderType.spline)
			{
				if (pathStart == Vector3.zero) pathStart = p;
				maxX = Mathf.Max(maxX, p.x);
			}
			else if (pathStart != Vector3.zero && pathEnd == Vector3.zero) pathEnd = p;
			else if (pathStart == Vector3.zero) Assert.Equal(0f, p.x, 3);
		});

		Assert.InRange(pathStart.z, -4f, -3f);
		Assert.InRange(maxX, 4f, 6f);
		Assert.InRange(pathEnd.z, 20f, 30f);
		Assert.Equal(PathTargetProviderType.navMesh, walker.ProviderType);
		Assert.Equal(MoveToTarget.TargetState.idle, walker.state);
		// The walker ends idle, between 1 and 12 from the chosen spot.
		Assert.InRange(Vector3.Distance(walker.transform.position, new Vector3(0, 0, 40)), 1f, 12f);
	}

	[Fact]
	public void DirectionalTriggerSteersAMoverOnlyWhileItIsInside()
	{
		GameObject gate = Make("Gate", null);
		// A little short of square to the walker, so the shorter way along the gate's axis is to the right.
		gate.transform.rotation = Quaternion.Euler(0, 80, 0);
		gate.AddComponent<BoxCollider>().size = new Vector3(10, 4, 10);
		gate.AddComponent<ForceDirectionalMovementTrigger>();
		gate.SetActive(true);
		MoveToTarget walker = Walker(-8, new Vector3(0, 0, 40));
		float inside = 0, after = 0, maxYaw = 0;
		Walk(walker, 8, a =>
		{
			// The walker's own body sphere always counts as one hit, so more than one overlap
			// means it is inside the gate.
			bool overlapping = Physics.OverlapSphere(walker.transform.position + Vector3.up, 0.5f).Length > 1;
			// Positive Direction turns the walker right, because Walk adds Direction to its yaw.
			if (overlapping) inside = Mathf.Max(inside, a.GetFloat("Direction"));
			else if (inside > 0) after = Mathf.Min(after, a.GetFloat("Direction"));
			maxYaw = Mathf.Max(maxYaw, Yaw(walker.transform));
		});

		Assert.True(inside > 1f, "steers right to the gate's axis: " + inside);
		Assert.True(maxYaw > 30f, "turned to " + maxYaw);
		Assert.True(after < -1f, "steers back to its target after leaving: " + after);
	}

	[Fact]
	public void MoveToTargetWalksBackFromAnObstacleAhead()
	{
		// The box spans z 4 to 8 in front of a walker starting at z -5.
		Box(0, 1, 6);
		MoveToTarget walker = Walker(-5, new Vector3(0, 0, 40));
		bool reversed = false;
		float minSpeed = 0;
		Walk(walker, 3, a =>
		{
			// Once the reverse state is seen, reversed stays true.
			reversed |= walker.state == MoveToTarget.TargetState.moveToTargetReverse;
			minSpeed = Mathf.Min(minSpeed, a.GetFloat("Speed"));
		});

		Assert.True(reversed);
		Assert.True(minSpeed < -0.5f, "speed " + minSpeed);
	}

	[Theory]
	[InlineData(1f, 44f)]
	[InlineData(2f, 51.5f)]
	public void MotionHistoryAveragesOnlyItsWindowShortenedBySpeed(float speed, float averageX)
	{
		// Example: x takes one value per frame, 0 to 59. The average 44 is the mean of x 29 to 59.
		// At speed 2 the average 51.5 is the mean of x 44 to 59, a window about half as long.
		var history = new MotionHistory(0.51f) { speed = speed };
		for (int i = 0; i < 60; i++)
		{
			Engine.Frame();
			history.Add(new Vector3(i, 0, 0), Vector3.right);
		}
		history.GetAverageMotion(out Vector3 position, out Vector3 forward, false);

		Assert.Equal(averageX, position.x, 3);
		Assert.Equal(Vector3.right, forward);
		// One unit per frame at 60 fps gives a velocity of 60.
		Assert.Equal(60f, history.GetAverageVelocity().x, 1);
	}

	[Theory]
	[InlineData("float")]
	[InlineData("vector")]
	[InlineData("quaternion")]
	public void SmoothValuesNeverExceedMaxSpeedAndSettleOnTarget(string kind)
	{
		var f = new SmoothFloat(0, 20, 5, 2);
		var v = new SmoothVector3(Vector3.zero, 20, 5, 2);
		var q = new SmoothQuaternion(Quaternion.identity, 20, 5, 2);
		// All three values head for 10. The vector target (0, 6, 8) has magnitude 10, and the
		// quaternion target has a yaw of 10.
		Func<float> step = kind == "float" ? () => f.MoveToTarget(10, Dt)
			: kind == "vector" ? () => v.MoveToTarget(new Vector3(0, 6, 8), Dt).magnitude
			: (Func<float>)(() => Yaw(q.MoveToTarget(Quaternion.Euler(0, 10, 0), Dt)));
		float last = 0;
		for (int i = 0; i < 600; i++)
		{
			float now = step();
			// Each step must never go down and may rise by at most 5 * Dt, with 1e-4 of slack.
			Assert.InRange(now - last, 0f, 5 * Dt + 1e-4f);
			Assert.True(now <= 10.001f);
			last = now;
		}
		// After 600 steps of Dt, ten seconds in all, each value is within 0.01 of 10.
		Assert.Equal(10f, last, 2);
	}

	[Fact]
	public void SimpleMoversMoveAsTheirCodeSays()
	{
		// The floor box's top lies at y 0.
		Box(0, -2, 0);
		GameObject scene = Make("Scene", null);
		Transform root = scene.transform;
		GameObject herdDino = Make("HerdDino", Make("Herd", root).transform, 0, 0, 65);
		herdDino.transform.localRotation = Quaternion.Euler(0, 180, 0);
		herdDino.AddComponent<Animator>();
		Engine.SetField(herdDino.AddComponent<HerdWalker>(), "mySpeed", 10f);

		Make("EyeOffsetZ", root).transform.rotation = Quaternion.Euler(0, 90, 0);
		var swimmer = Make("Swimmer", root).AddComponent<SimpleWatertagetLimit>();
		swimmer.follower = Make("Follower", root, 0, 3, 30).transform;
		swimmer.Offset = new Vector3(0, 20, 5);

		var follow = Make("Follow", root).AddComponent<SimpleFollow>();
		GameObject far = Make("Far", root, 0, 0, -500);
		follow.targetObj = Make("FollowTarget", root, 5, 0, 10);
		follow.movementRef = scene;
		// The avoiders and the player centre are all placed 500 behind, far from the follower.
		follow.AvoiderA = follow.AvoiderB = follow.AvoiderC = follow.PlayerCenter = far;

		var lookat = Make("Lookat", root).AddComponent<SimpleLookat>();
		lookat.LookingObj = Make("Head", root);
		lookat.targetObj = Make("LookTarget", root, 10, 0, 0);

		var spines = new List<Transform[]>();
		// The first pair uses the field names LookatObject and Target, and later pairs append
		// their number, such as Target2. Each target is turned 10 * i degrees, and each look
		// object must end at its target's yaw.
		void Pairs(MonoBehaviour follower, int count)
		{
			for (int i = 1; i <= count; i++)
			{
				string n = i == 1 ? "" : i.ToString();
				Transform look = Make("Look" + n, root).transform, target = Make("Target" + n, root).transform;
				target.rotation = Quaternion.Euler(0, 10 * i, 0);
				Engine.SetField(follower, "LookatObject" + n, look);
				Engine.SetField(follower, "Target" + n, target);
				Engine.SetField(follower, "speed", 5f);
				spines.Add(new[] { look, target });
			}
		}
		Pairs(Make("Spine", root).AddComponent<FollowSpine>(), 1);
		Pairs(Make("Spines", root).AddComponent<FollowSpines>(), 6);
		Pairs(Make("SpinesSmall", root).AddComponent<FollowSpinessmall>(), 4);

		GameObject floored = Make("Floored", root, 1, 0.5f, 1);
		floored.AddComponent<FloorFollower>();
		var rotate = Make("Rotor", root).AddComponent<DynamicShadowProjector.Sample.Rotate>();
		GameObject image = Make("Image", root);
		Engine.SetField(image.AddComponent<RotateImage>(), "speed", 30f);
		scene.SetActive(true);
		// RotateImage turns at speed 30, so one second should move the image 30 degrees from this
		// starting angle.
		float imageStart = image.transform.localEulerAngles.z;
		Engine.Run(1);

		Assert.InRange(herdDino.transform.localPosition.z, -60f, -55f);
		Assert.Equal(5.5f, herdDino.GetComponent<Animator>().speed, 4);
		Assert.True(Vector3.Distance(new Vector3(5, 15, 0), swimmer.transform.position) < 1e-4f);
		Assert.Equal(5f, follow.transform.position.x, 3);
		Assert.InRange(Vector3.Angle(follow.transform.forward, follow.targetObj.transform.position - follow.transform.position), 0f, 10f);
		Assert.Equal(90f, Yaw(lookat.LookingObj.transform), 0);
		foreach (Transform[] pair in spines) Assert.Equal(Yaw(pair[1]), Yaw(pair[0]), 1);
		Assert.Equal(-1f, floored.transform.position.y, 4);
		Assert.Equal(90f, Yaw(rotate.transform), 2);
		Assert.Equal(30f, Mathf.Abs(Mathf.DeltaAngle(imageStart, image.transform.localEulerAngles.z)), 2);
	}

	/// <summary>A body with legs of two bones and an end, each hip 2 above the ground and the knee bent forward.</summary>
	static Transform[] Leg(Transform hip, float x)
	{
		Transform upper = Make("Upper", hip, x, 0, 0).transform;
		Transform lower = Make("Lower", upper, 0, -1, 0.3f).transform;
		// The knee sits 1 down and 0.3 forward of the hip. The end comes back 0.95 down and 0.3
		// back, so the foot ends directly below a hip 2 up, at y 0.05.
		return new[] { upper, lower, Make("End", lower, 0, -0.95f, -0.3f).transform };
	}

	[Fact]
	public void FootPlacementHoldsAPlantedFootOnItsTargetWhileTheBodyWalksOn()
	{
		GameObject world = Make("World", null);
		GameObject body = Make("Body", world.transform);
		var placement = body.AddComponent<FootPlacement>();
		placement.root = Make("Ribcage", body.transform, 0, 2, 0).transform;
		Transform[] left = Leg(placement.root, -0.5f), right = Leg(placement.root, 0.5f);
		placement.leftUpperArm = left[0];
		placement.leftLowerArm = left[1];
		placement.leftIKChainEnd = placement.leftFoot = left[2];
		placement.rightUpperArm = right[0];
		placement.rightLowerArm = right[1];
		placement.RightIKChainEnd = placement.rightFoot = right[2];
		world.SetActive(true);
		Engine.Frame();
		// The left foot is planted one frame after activation, at the position recorded next.
		body.SendMessage("IKleftDown");
		Vector3 planted = left[2].position;
		// The body moves 0.4 forward over 60 frames. The planted foot must stay within 0.02 of
		// where it was, while the free right foot travels along to z 0.4.
		Animate(body, 60, i => body.transform.position += new Vector3(0, 0, 0.4f / 60));

		Assert.True(Vector3.Distance(planted, left[2].position) < 0.02f, "planted foot at " + left[2].position);
		Assert.Equal(0.4f, right[2].position.z, 2);
		body.SendMessage("IKreleaseLeft");
		Animate(body, 60);
		// Once released, the left foot catches up to the body at z 0.4.
		Assert.Equal(0.4f, left[2].position.z, 2);
	}

	[Theory]
	[InlineData(0f, 1f)]
	[InlineData(0f, -1f)]
	[InlineData(1f, 0f)]
	public void FootPlacementIKLocksTheFootOnTheGroundUntilItIsLifted(float x, float z)
	{
		Box(0, -2, 0);
		GameObject body = Make("Body", null);
		body.AddComponent<Animator>();
		Transform[] leg = Leg(Make("Hip", body.transform, 0, 2, 0).transform, 0);
		var ik = leg[0].gameObject.AddComponent<FootPlacementIK>();
		Engine.SetField(ik, "upperLeg", leg[0]);
		Engine.SetField(ik, "lowerLeg", leg[1]);
		Engine.SetField(ik, "foot", leg[2]);
		body.SetActive(true);
		// Thirty frames let the foot settle onto the floor. The body then moves 0.3 in the given
		// direction while the foot stays within 0.05 of the origin.
		Animate(body, 30);
		Animate(body, 60, i => body.transform.position += new Vector3(x, 0, z) * 0.005f);

		Assert.InRange(leg[2].position.x, -0.05f, 0.05f);
		Assert.InRange(leg[2].position.z, -0.05f, 0.05f);
		Assert.InRange(leg[2].position.y, 0f, 0.1f);
		// Raising the body 1.2 lifts the foot, which then follows the body's x and z again.
		Animate(body, 60, i => body.transform.position += new Vector3(0, 0.02f, 0));
		Assert.Equal(body.transform.position.x, leg[2].position.x, 2);
		Assert.Equal(body.transform.position.z, leg[2].position.z, 2);
	}

	[Fact]
	public void AnimatedLimbMagnifierScalesTheAnimatedPoseKeepingTheFootOnTheGround()
	{
		GameObject body = Make("Body", null);
		body.AddComponent<Animator>();
		Transform thigh = Make("Thigh", body.transform, 0, 2, 0).transform;
		Transform shin = Make("Shin", thigh, 0, -1, 0).transform;
		Transform foot = Make("Foot", shin, 0, -1, 0).transform;
		var magnifier = thigh.gameObject.AddComponent<AnimatedLimbMagnifier>();
		magnifier.childBones = new[] { shin, foot };
		magnifier.magnitude = 2f;
		body.SetActive(true);
		// One frame runs on the rest pose before the animated rotations are set. The foot starts
		// on the floor at y 0, and the doubled leg rotation must keep it within 0.05 of the floor.
		Engine.Frame();
		thigh.localRotation = Quaternion.Euler(10, 0, 0);
		shin.localRotation = Quaternion.Euler(-5, 0, 0);
		Engine.Frame();

		// Rotations are blended as quaternions, so twice the angle comes out a little short.
		Assert.InRange(thigh.localEulerAngles.x, 19.9f, 20f);
		Assert.InRange(Mathf.DeltaAngle(0, shin.localEulerAngles.x), -10f, -9.95f);
		Assert.InRange(foot.position.y, -0.05f, 0.05f);
	}

	[Fact]
	public void CreatureSoundsAndEffectsPlayOnTheirEvents()
	{
		GameObject dino = Make("Dino", null);
		var animator = dino.AddComponent<Animator>();
		var sounds = dino.AddComponent<AudioBehavior>();
		GameObject foot = Make("FrontRightFoot", dino.transform, 1, 0, 0);
		sounds.FootstepsAvailable = sounds.VocalSoundsAvailable = true;
		// Footsteps are driven by the front right foot, which is moved back and forth later in the
		// test to trigger one.
		Engine.SetField(sounds, "frontRightFoot", foot);
		Engine.SetField(sounds, "footsteps", new List<AudioClip> { Clip("step") });
		Engine.SetField(sounds, "Roars", new List<AudioClip> { Clip("roar") });

		var bronto = dino.AddComponent<BrontosaurusBehaviour>();
		GameObject trigger = Make("FootTrigger", dino.transform);
		var footTrigger = trigger.AddComponent<FootTrigger>();
		trigger.GetComponent<AudioSource>().clip = Clip("thud");
		footTrigger.dust = Make("Dust", trigger.transform).AddComponent<ParticleSystem>();
		footTrigger.ParticleDustParent = footTrigger.dust.transform;
		var mouth = Make("Mouth", dino.transform).AddComponent<AudioSource>();
		var feetDust = Make("FeetDust", dino.transform).AddComponent<ParticleSystem>();
		Engine.SetField(bronto, "roarChance", 1f);
		Engine.SetField(bronto, "soundClips", new List<AudioClip> { Clip("bellow") });
		Engine.SetField(bronto, "mouthAudioSource", mouth);
		Engine.SetField(bronto, "stompAudioClip", Clip("stomp"));
		Engine.SetField(bronto, "frontFeetParticles", new[] { feetDust });
		Engine.SetField(bronto, "frontLeftFootTrigger", footTrigger);

		GameObject marker = Make("Marker", null, 0, 0, -10);
		marker.SetActive(true);
		var special = dino.AddComponent<SpecialBehavior>();
		Engine.SetField(special, "TriggerObject", marker.transform);
		// DoSpecial must stay false while the marker sits 10 behind, and become true once it is
		// moved 10 ahead.
		Engine.SetField(special, "TriggerDistance", 0.05f);
		Make("EyeOffsetZ", null).SetActive(true);

		var splash = Make("Splash", dino.transform).AddComponent<ParticleSystem>();
		var spawner = dino.AddComponent<ParticleAnimationSpawner>();
		Engine.SetField(spawner, "ParticleSample", splash.gameObject);
		Engine.SetField(spawner, "SplashReference", foot);
		// A Height of -0.5 places the splash at the foot's x and z, 0.5 below the ground. Example:
		// a foot at (0.9, 0, 3) gives (0.9, -0.5, 3).
		Engine.SetField(spawner, "Height", -0.5f);
		var fx = dino.AddComponent<FXParticle>();
		fx.FXparticlesystem = Make("Fx", dino.transform).AddComponent<ParticleSystem>();

		Camera camera = Make("Camera", null).AddComponent<Camera>();
		var shake = camera.gameObject.AddComponent<CameraShake>();
		Engine.SetField(shake, "targetCamera", camera);
		Engine.SetField(shake, "intensity", 2f);
		// The camera shakes for the first 0.5 s. After the shake is switched off and 2.5 s more
		// pass, it must be back at identity.
		Engine.SetField(shake, "isShaking", true);

		var animation = dino.AddComponent<Animation>();
		animation.AddClip(new AnimationClip(), "walk");
		animation.AddClip(new AnimationClip(), "run");
		// Every AnimationState must run at 1.5.
		dino.AddComponent<animationSpeed>().animationMultiplier = 1.5f;
		var mecanim = dino.AddComponent<TestMecanimParameters>();
		// The snapshot at time 2 blends Walk to 0 over 0.5 s. That has finished by the final
		// check, 3 s in all.
		mecanim.timeSnapshots = new[]
		{
			new TestMechanimParamSnapshot { time = 0, data = new[] { new TestMechanimParamData { name = "Walk", value = 1 } } },
			new TestMechanimParamSnapshot { time = 2, lerpDuration = 0.5f, data = new[] { new TestMechanimParamData { name = "Walk", value = 0 } } },
		};
		dino.SetActive(true);
		camera.gameObject.SetActive(true);
		Engine.Run(0.5f);

		Assert.Equal(0.5f, animator.GetFloat("Walk"), 1);
		Assert.False(animator.GetBool("DoSpecial"));
		float shaken = Quaternion.Angle(Quaternion.identity, camera.transform.rotation);
		Assert.InRange(shaken, 0.01f, 3.5f);
		foreach (AnimationState state in animation) Assert.Equal(1.5f, state.speed);

		marker.transform.position = new Vector3(0, 0, 10);
		// Moving the foot to x 0.8 and then back and ahead to (0.9, 0, 3) over two frames is the
		// swing that must start a footstep.
		foot.transform.localPosition = new Vector3(0.8f, 0, 0);
		Engine.Frame();
		foot.transform.localPosition = new Vector3(0.9f, 0, 3);
		Engine.Frame();
		Assert.True(animator.GetBool("DoSpecial"));
		Assert.True(foot.GetComponent<AudioSource>().isPlaying, "footstep after the foot swung back and forth");

		// The trigger is moved before the events, so the dust parent has to follow it to its new
		// position.
		trigger.transform.localPosition = new Vector3(2, 0, 1);
		// The events are sent by name in this order. Later asserts read the clip each one leaves
		// on its audio source.
		foreach (string e in new[] { "Roar", "MakeSound", "DoStomp", "TriggerFrontLeftFoot", "Effect", "FXParticleInit" })
			dino.SendMessage(e);
		Assert.Equal(trigger.transform.position, footTrigger.ParticleDustParent.position);
		Assert.Equal("roar", dino.GetComponent<AudioSource>().clip.name);
		Assert.True(dino.GetComponent<AudioSource>().isPlaying);
		Assert.Equal("stomp", mouth.clip.name);
		Assert.True(mouth.isPlaying && feetDust.isPlaying && footTrigger.dust.isPlaying && fx.FXparticlesystem.isPlaying);
		Assert.True(trigger.GetComponent<AudioSource>().isPlaying);
		// The foot-trigger thud must play at a pitch that differs from 1, by more than 0.001 and
		// less than 0.6.
		Assert.InRange(Mathf.Abs(trigger.GetComponent<AudioSource>().pitch - 1f), 0.001f, 0.6f);
		Assert.True(splash.isPlaying);
		Assert.Equal(new Vector3(0.9f, -0.5f, 3), splash.transform.position);

		Engine.SetField(shake, "isShaking", false);
		Engine.Run(2.5f);
		Assert.Equal(Quaternion.identity, camera.transform.rotation);
		Assert.Equal(0f, animator.GetFloat("Walk"));
	}

	[Fact]
	public void AudioBehaviorWithoutMouthOrBodyKeepsItsHeartbeatAndStompsWithoutAClip()
	{
		GameObject dino = Make("Dino", null);
		var sounds = dino.AddComponent<AudioBehavior>();
		// No mouth or body AudioSource is assigned, so any playing sound has to come from sources
		// found on the dino itself.
		sounds.VocalSoundsAvailable = sounds.BodySoundsAvailable = true;
		AudioClip beat = Clip("beat"), roar = Clip("roar");
		Engine.SetField(sounds, "Heartbeat", beat);
		Engine.SetField(sounds, "Roars", new List<AudioClip> { roar });
		dino.SetActive(true);
		Engine.Frame();
		var log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		// The console is captured only around the Roar and Impact messages, to catch any exception
		// text they log.
		try { dino.SendMessage("Roar"); dino.SendMessage("Impact"); }
		finally { Console.SetOut(console); }
		Engine.Run(2);

		AudioSource[] sources = dino.GetComponents<AudioSource>();
		// After 2 s the looping heartbeat is still playing, while the one-second roar has played
		// and stopped.
		Assert.Contains(sources, s => s.clip == beat && s.loop && s.isPlaying);
		Assert.Contains(sources, s => s.clip == roar && !s.loop && !s.isPlaying);
		Assert.DoesNotContain("Exception", log.ToString());
	}
}
