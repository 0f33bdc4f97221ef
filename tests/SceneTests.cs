/*
 * Runs xUnit scene tests against a simulated engine that the tests advance frame by frame with
 * Engine.Frame, Run and RunUntil, and feed with touches, gyro readings and keys. The tests cover
 * the camera rig and its overlay button, the presenter's clip, voice and caption sequence, fades,
 * shadow projection, the parent constraint, collision forwarding and gizmo drawing. Fixtures are
 * built with Host.Make, and their fields are set before SetActive(true), so components see their
 * configuration when they activate. Each test captures Console output, and Dispose fails the test
 * if any logged text mentions an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DynamicShadowProjector;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TALROVANCamRig;

/// <summary>
/// IDisposable matters because xUnit creates one instance per test and disposes it after the test,
/// which is where the log check runs.
/// </summary>
public class SceneTests : EngineTest, IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so this holds the real console writer
	/// before it is replaced, and Dispose can put it back.
	/// </summary>
	readonly TextWriter console = Console.Out;
	/// <summary>
	/// Buffers every Console write made during one test, from any code, because Console.Out is
	/// process-wide.
	/// </summary>
	readonly StringWriter log = new StringWriter();

	public SceneTests()
	{
		Console.SetOut(log);
	}

	public void Dispose()
	{
		// The console is restored before the assertion, so a failing check still leaves later
		// tests writing to the real console.
		Console.SetOut(console);
		// This is a plain substring match over the whole log: an error that is logged but never
		// thrown still fails the test.
		Assert.DoesNotContain("Exception", log.ToString());
	}

	/// <summary>
	/// Host.Make followed by activation, for objects that need no fields set before they wake.
	/// </summary>
	static GameObject Active(string name)
	{
		GameObject go = Host.Make(name);
		go.SetActive(true);
		return go;
	}

	/// <summary>Adds a T to go with its serialized fields given as name, value pairs.</summary>
	static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		// AddComponent runs while the object may still be inactive, so the fields below are in
		// place before the component activates.
		T component = go.AddComponent<T>();
		// Reads the pairs two at a time, a name at index i and its value at i + 1. For example,
		// ("material", m, "buttonIcon", tex) takes two passes. An odd count fails at fields[i +
		// 1], and a name that is not a string fails on the cast.
		for (int i = 0; i < fields.Length; i += 2) Engine.SetField(component, (string)fields[i], fields[i + 1]);
		return component;
	}

	// ---- Camera rig

	static TALROVANCamRig Rig(Action<TALROVANCamRig> setup = null)
	{
		// The rig component is added first, but the child hierarchy
		// CamRig/HeadPivot/EyeOffsetZ/{LeftEye, RightEye, CenterEye} exists before the root is
		// activated.
		GameObject root = Host.Make("CamRig");
		var rig = root.AddComponent<TALROVANCamRig>();
		// The nested Make calls build HeadPivot under the root and EyeOffsetZ under HeadPivot.
		// Pivot() and the "HeadPivot/EyeOffsetZ/CenterEye" lookup depend on these exact names.
		Transform eyes = Host.Make("EyeOffsetZ", Host.Make("HeadPivot", root.transform).transform).transform;
		foreach (string eye in new[] { "LeftEye", "RightEye", "CenterEye" })
			Host.Make(eye, eyes).AddComponent<Camera>();
		// setup runs while the root is inactive, so the rig sees changed fields or detached
		// children when it first activates.
		if (setup != null) setup(rig);
		root.SetActive(true);
		// One frame lets the rig finish its start-up work before the caller reads eyes or cameras.
		Engine.Frame();
		return rig;
	}

	/// <summary>
	/// One material per test instance; the tests check its mainTexture to see that the overlay has
	/// drawn.
	/// </summary>
	readonly Material overlayMaterial = new Material(Shader.Find("Unlit/Transparent"));

	TALROVANOverlayUI Overlay(TALROVANCamRig rig)
	{
		// Puts the overlay on the rig's own GameObject, with the shared material and a 64x32
		// button icon.
		return Add<TALROVANOverlayUI>(rig.gameObject, "material", overlayMaterial, "buttonIcon", new Texture2D(64, 32));
	}

	/// <summary>
	/// Transform.Find resolves the direct child by name, and gives null if the hierarchy is
	/// renamed.
	/// </summary>
	static Transform Pivot(TALROVANCamRig rig) { return rig.transform.Find("HeadPivot"); }

	/// <summary>
	/// Each call is a single touch held for one frame, so successive calls at different positions
	/// form a drag. Release is a separate Engine.SetTouches() call with no touches.
	/// </summary>
	static void Touch(float x, float y)
	{
		Engine.SetTouches(new Touch { position = new Vector2(x, y) });
		Engine.Frame();
	}

	/// <summary>
	/// Compares the length of the difference vector, so errors on several axes add up toward the
	/// 1e-3 default.
	/// </summary>
	static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
	{
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void CamRigShowsTwoEyesFollowingTheCardboardHeadWithAnOverlayButton()
	{
		var head = Active("Head").AddComponent<CardboardHead>();
		TALROVANOverlayUI overlay = null;
		// renderDepth is set before activation, so the eye depths below are derived from 5.
		TALROVANCamRig rig = Rig(r => { r.renderDepth = 5; overlay = Overlay(r); });
		Camera left = rig.GetEye(EyeType.left), right = rig.GetEye(EyeType.right), center = rig.GetEye(EyeType.center);

		// With renderDepth 5 the expected depths are left 5, right 6 (one above) and center 5. The
		// pre-render camera the rig creates sits at 4, one below.
		Assert.Equal(new[] { 5f, 6f, 5f, 4f }, new[] { left.depth, right.depth, center.depth, GameObject.Find("TALROVANPreRenderCam").GetComponent<Camera>().depth });
		// The default mode shows the two stereo eyes and hides the center eye.
		Assert.True(left.gameObject.activeSelf && right.gameObject.activeSelf && !center.gameObject.activeSelf);
		// Checks the left eye's world position under the rig's hierarchy offsets.
		AssertNear(new Vector3(-0.03f, 0, 0.06f), left.transform.position);
		// The eye views' centres sit the Cardboard's eye distance apart on the physical screen.
		float screenCm = Screen.width / Screen.dpi * 2.54f;
		// Screen.width / Screen.dpi gives the width in inches, and times 2.54 gives centimetres.
		// Rect centres are viewport fractions, so their gap times screenCm is physical distance.
		// For example, on a 10 cm screen the centres must be 0.575 apart.
		Assert.Equal(5.75f, (right.rect.center.x - left.rect.center.x) * screenCm, 3);
		// The rig recenters the Cardboard SDK exactly once during start-up.
		Assert.Equal(1, Cardboard.SDK.RecenterCount);

		head.transform.rotation = Quaternion.Euler(10, 90, 0);
		Engine.Frame();
		// Unity's Quaternion == is an approximate comparison. The pivot takes the head's world
		// rotation after one frame.
		Assert.True(Quaternion.Euler(10, 90, 0) == Pivot(rig).rotation);

		int presses = 0;
		overlay.BtnPressEvent = () => presses++;
		// Waits past the overlay's initial lock; 1.8 s is still too early.
		Engine.Run(2f);
		// Unity screen coordinates start at the bottom left, so y 20 at the horizontal centre is
		// the bottom-middle button.
		Tap(Screen.width / 2f, 20);
		Assert.Equal(1, presses);
		// The divider and button are drawn after the last eye renders.
		Assert.NotNull(overlayMaterial.mainTexture);
	}

	[Fact]
	public void TouchDragClampsPitchAndKeepsTurningWithDecayingMomentum()
	{
		// The rig is yawed 90 degrees before activation, so the center eye must follow that turned
		// forward.
		TALROVANCamRig rig = Rig(r => r.transform.rotation = Quaternion.Euler(0, 90, 0));
		rig.SetCameraMode(CameraMode.Cam360);
		Engine.Frame();
		Transform pivot = Pivot(rig);
		Camera center = rig.GetEye(EyeType.center);
		// 360 mode swaps the stereo eyes for the single center eye.
		Assert.True(center.gameObject.activeSelf && !rig.GetEye(EyeType.left).gameObject.activeSelf);
		AssertNear(rig.transform.forward, center.transform.forward);

		Touch(500, 500);
		Touch(510, 500);
		// A 10 px horizontal drag gives 3 degrees of yaw, which is 0.3 degrees per pixel.
		Assert.Equal(3f, pivot.localEulerAngles.y, 2);
		Engine.SetTouches();
		// After release, the yaw keeps growing for a second with no input.
		Engine.Run(1f);
		float yaw = pivot.localEulerAngles.y;
		// Released at 180 deg/s, losing a sixth each frame until below 1 deg/s: about 18 more degrees.
		Assert.InRange(yaw, 3f + 17.5f, 3f + 18.5f);
		Engine.Run(0.5f);
		// Exact equality: after 1.5 s the momentum has fully stopped, not just slowed.
		Assert.Equal(yaw, pivot.localEulerAngles.y);

		Touch(500, 500);
		Touch(500, 400);
		// Moving from 500 to 300 is 200 px downward over two frames.
		Touch(500, 300);
		// 200 px down is 60 degrees of pitch, clamped to the 35 degree ground limit.
		Assert.Equal(35f, pivot.localEulerAngles.x, 2);
		// Dragging from 300 back up to 900 is 600 px, or 180 degrees the other way. From 35 that
		// would reach -145, but it clamps at -50, which localEulerAngles reports as 310.
		for (int y = 400; y <= 900; y += 100) Touch(500, y);
		Assert.Equal(310f, pivot.localEulerAngles.x, 2);
		// Vertical drags leave the yaw from the earlier release untouched and add no roll.
		Assert.Equal(yaw, pivot.localEulerAngles.y, 2);
		Assert.Equal(0f, pivot.localEulerAngles.z, 2);
	}

	[Fact]
	public void TouchReleasedAfterHoldingStillOrAQuickTapTurnsNoFurther()
	{
		TALROVANCamRig rig = Rig();
		rig.SetCameraMode(CameraMode.Cam360);
		Transform pivot = Pivot(rig);
		Touch(500, 500);
		Touch(510, 500);
		// A frame held still at 510 before release means no momentum remains, so the yaw stays at
		// 3.
		Touch(510, 500);
		Engine.SetTouches();
		Engine.Run(1f);
		Assert.Equal(3f, pivot.localEulerAngles.y, 2);

		// A tap lifted in the next frame, then a touch elsewhere held still.
		Touch(900, 500);
		Engine.SetTouches();
		Engine.Frame();
		// Jumping from x 900 to x 100 between separate touches would be an 800 px drag if treated
		// as one. The unchanged yaw shows that a new touch starts fresh.
		Touch(100, 500);
		Touch(100, 500);
		Assert.Equal(3f, pivot.localEulerAngles.y, 2);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void VRHeadFollowsTheCardboardHeadOrTheGyroscope(bool cardboard)
	{
		var head = Active("Head").AddComponent<CardboardHead>();
		// The flag is set before activation and chooses whether the head follows the Cardboard
		// head or the raw gyroscope.
		TALROVANCamRig rig = Rig(r => r.useGoogleCardboardGyroscope = cardboard);
		// As InitializeDinoSafariCommand does once the safari has loaded.
		rig.SetCameraMode(CameraMode.CamVR);
		head.transform.rotation = Quaternion.Euler(0, 90, 0);
		// The attitude is pitched 90 degrees about x, with gravity pointing down.
		Engine.SetGyro(Quaternion.Euler(90, 0, 0), Vector3.down);
		Engine.Frame();

		// A phone tilted up from lying flat to upright has its back, and so the view, facing ahead.
		AssertNear(cardboard ? Vector3.right : Vector3.forward, Pivot(rig).forward);
		// The gyroscope is switched on only in the non-Cardboard case. Recentering happens twice
		// by this point with Cardboard and never without it.
		Assert.Equal(!cardboard, Input.gyro.enabled);
		Assert.Equal(cardboard ? 2 : 0, Cardboard.SDK.RecenterCount);
	}

	[Fact]
	public void VRHeadFollowsTheCardboardHeadAfterA360TurnAndWithoutACenterEye()
	{
		var head = Active("Head").AddComponent<CardboardHead>();
		TALROVANCamRig rig = Rig(r => r.transform.rotation = Quaternion.Euler(0, 90, 0));
		rig.SetCameraMode(CameraMode.Cam360);
		Engine.Frame();
		rig.SetCameraMode(CameraMode.CamVR);
		head.transform.rotation = Quaternion.Euler(10, 0, 0);
		Engine.Frame();
		// Although the rig root is yawed 90 degrees and has been in 360 mode, the pivot's world
		// rotation matches the head exactly, so neither the root's yaw nor 360 offsets carry into
		// VR.
		Assert.True(Quaternion.Euler(10, 0, 0) == Pivot(rig).rotation);

		// The rig's summary allows any eye child to be missing.
		rig = Rig(r => r.transform.Find("HeadPivot/EyeOffsetZ/CenterEye").parent = null);
		// This is a fresh rig whose CenterEye was detached before activation; the head still
		// drives the pivot.
		head.transform.rotation = Quaternion.Euler(10, 0, 0);
		Engine.Frame();
		Assert.True(Quaternion.Euler(10, 0, 0) == Pivot(rig).rotation);
	}

	[Fact]
	public void OverlayButtonIsLockedUntilTheDelayAndOnlyWorksInVR()
	{
		TALROVANOverlayUI overlay = null;
		TALROVANCamRig rig = Rig(r => overlay = Overlay(r));
		int presses = 0;
		overlay.BtnPressEvent = () => presses++;
		float x = Screen.width / 2f;

		Engine.Run(1.8f);
		// At 1.8 s the button is still within its start-up lock, so the tap is ignored.
		Tap(x, 20);
		Assert.Equal(0, presses);
		Engine.Run(0.2f);
		// At 2.0 s the delay has passed, but ButtonLocked blocks the tap on its own.
		overlay.ButtonLocked = true;
		Tap(x, 20);
		overlay.ButtonLocked = false;
		// y 300 is outside the button area, so this tap is ignored even when unlocked.
		Tap(x, 300);
		Assert.Equal(0, presses);
		Tap(x, 20);
		Assert.Equal(1, presses);

		rig.SetCameraMode(CameraMode.Cam360);
		// In 360 mode the button is ignored.
		Tap(x, 20);
		rig.SetCameraMode(CameraMode.CamVR);
		overlay.enabled = false;
		overlay.enabled = true;
		// A tap right after the overlay is disabled and re-enabled registers nothing, just as
		// during the start-up delay.
		Tap(x, 20);
		Assert.Equal(1, presses);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void SmallScreenRendersBothEyesIntoOneTextureDrawnLast(bool compensate)
	{
		// At 1280 px and 400 dpi the screen is 1280 / 400 * 2.54 = 8.128 cm wide.
		Engine.SetScreen(1280, 720, 400);
		TALROVANCamRig rig = Rig(r => { r.SmallDeviceCompensation_Android = compensate; Overlay(r); });
		Camera left = rig.GetEye(EyeType.left), right = rig.GetEye(EyeType.right);
		GameObject post = GameObject.Find("TALROVANPostRenderCam");

		// With compensation, both eyes render into one shared target texture.
		Assert.Equal(compensate, left.targetTexture != null && left.targetTexture == right.targetTexture);
		// Compensation adds a post-render camera in place of the pre-render one.
		Assert.Equal(compensate, post != null);
		Assert.Equal(!compensate, GameObject.Find("TALROVANPreRenderCam") != null);
		// The final dispatcher is the post-render camera's with compensation and the right eye's
		// without it.
		Assert.Same(compensate ? post.GetComponent<TALROVANRenderEventDispatcher>() : right.GetComponent<TALROVANRenderEventDispatcher>(), rig.GetFinalRenderEventDispatcher());
		// The post-render camera's depth is 2.
		if (compensate) Assert.Equal(2f, post.GetComponent<Camera>().depth);
		Engine.Frame();
		// Either way the overlay draws after the final render.
		Assert.NotNull(overlayMaterial.mainTexture);
	}

	[Fact]
	public void RenderEventsNameTheEyeAndItsAnchor()
	{
		var seen = new List<string>();
		var eye = Rig().GetEye(EyeType.left).GetComponent<TALROVANRenderEventDispatcher>();
		// The handlers receive the eye type and the anchor transform, and log both.
		eye.PreRender += (e, a) => seen.Add("pre " + e + " " + a.name);
		eye.PostRender += (e, a) => seen.Add("post " + e + " " + a.name);
		eye.LatePostRender += (e, a) => seen.Add("late " + e + " " + a.name);
		Engine.Frame();
		// Within one frame the left eye raises pre, then post, then late post, each naming
		// LeftEye.
		Assert.Equal(new[] { "pre left LeftEye", "post left LeftEye", "late left LeftEye" }, seen);
		// Deactivates the rig's eye so that the rig adds no events during the Oculus part.
		eye.gameObject.SetActive(false);

		GameObject ovr = Host.Make("OVRCameraRig");
		foreach (string anchor in new[] { "LeftEyeAnchor", "RightEyeAnchor" }) Host.Make(anchor, ovr.transform);
		// The center anchor holds the single stereo camera, tagged MainCamera, while the left and
		// right anchors have no cameras.
		GameObject stereo = Host.Make("CenterEyeAnchor", ovr.transform);
		stereo.AddComponent<Camera>();
		stereo.tag = "MainCamera";
		var oculus = stereo.AddComponent<OculusVRRenderEventDispatcher>();
		// With DebugIdentifyEyes on, the dispatcher tells the two passes apart.
		oculus.DebugIdentifyEyes = true;
		ovr.SetActive(true);
		// The first frame lets the dispatcher start before any handlers are attached; seen is then
		// cleared.
		Engine.Frame();
		seen.Clear();
		oculus.PreRender += (isLeft, a) => seen.Add("pre " + isLeft + " " + a.name);
		oculus.PostRender += (isLeft, a) => seen.Add("post " + isLeft + " " + a.name);
		Engine.Frame();
		// The stereo camera renders a second time in the same frame, for the right eye.
		stereo.SendMessage("OnPreRender");
		stereo.SendMessage("OnPostRender");
		// The first pass in a frame reports the left eye (True, LeftEyeAnchor), and the second
		// pass reports the right eye.
		Assert.Equal(new[] { "pre True LeftEyeAnchor", "post True LeftEyeAnchor", "pre False RightEyeAnchor", "post False RightEyeAnchor" }, seen);
	}

	// ---- Presenter

	const string FirstClip = "waar ben ik nu.mp4";

	static DalrarixManager Presenter(float dinoDistance)
	{
		GameObject dino = Active("TRex");
		// The dino stands on the z axis at the given distance from the origin.
		dino.transform.position = new Vector3(0, 0, dinoDistance);
		GameObject root = Host.Make("Dalrarix");
		// The root starts away from its expected spot, so the test can check where the presenter
		// moves itself.
		root.transform.position = new Vector3(8, 1.5f, 3);
		GameObject screen = Host.Make("Video Projector", root.transform);
		screen.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		screen.AddComponent<MediaPlayerCtrl>();
		// The fields are set while the root is inactive; the root is activated last.
		var presenter = Add<DalrarixManager>(root, "dinoTarget", dino.transform, "DalrarixScale", 10f, "myScale", 0.1f, "textDistanceName", 0.3f);
		root.SetActive(true);
		return presenter;
	}

	/// <summary>A presenter in the dino's safari scene (T-Rex unless named), the viewer at the origin turned by viewerYaw.</summary>
	static DalrarixManager PresenterInSafari(float dinoDistance, float viewerYaw = 0, string dino = "TRex")
	{
		// Makes the dino's environment scene the only scene, so LoadScene(0) loads it.
		Engine.SetScenes(Resources.Load<Dino>("Dinos/" + dino).EnviromentScene);
		Host.MakePrefabs();
		SceneManager.LoadScene(0);
		Engine.Frame();
		// An active "EyeOffsetZ" object at the origin, yawed by viewerYaw, serves as the viewer.
		Active("EyeOffsetZ").transform.rotation = Quaternion.Euler(0, viewerYaw, 0);
		return Presenter(dinoDistance);
	}

	/// <summary>
	/// includeInactive is true, so the player is found even if its object is inactive.
	/// </summary>
	static MediaPlayerCtrl Player(DalrarixManager presenter) { return presenter.GetComponentInChildren<MediaPlayerCtrl>(true); }

	static string Caption(string line)
	{
		GameObject text = GameObject.Find(line);
		// Returns null both when no object has that name and when its text is empty, so tests can
		// wait on != null.
		return text == null || text.GetComponent<TextMesh>().text == "" ? null : text.GetComponent<TextMesh>().text;
	}

	[Fact]
	public void PresenterInTheSafariPlaysAClipThenTheVoiceLineAndCaptions()
	{
		Host.Boot();
		Dino dino = Resources.Load<Dino>("Dinos/TRex");
		// Each clip is 88200 samples at 44100 Hz in mono, which is 2 s, the voice length assumed
		// later.
		AudioClip[] voices = Enumerable.Range(0, 4).Select(i => AudioClip.Create("voice" + i, 88200, 1, 44100, false)).ToArray();
		Engine.SetField(dino, "sortedVoiceClips", voices);
		DalrarixManager presenter = null;
		// Builds the presenter, with the dino 30 away, once the environment scene finishes
		// loading.
		SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == dino.EnviromentScene) presenter = Presenter(30); };
		Context.firstContext.injectionBinder.GetInstance<LoadDinoSafariSceneSignal>().Dispatch(new TransitionData(dino, SceneLoadType.ToSafariVR));
		// RunUntil's result is asserted, so a condition that never holds fails the test instead of
		// hanging.
		Assert.True(Engine.RunUntil(() => presenter != null));
		Engine.Frame();
		MediaPlayerCtrl player = Player(presenter);
		AudioSource voice = presenter.GetComponent<AudioSource>();

		// Halfway from the viewer's eyes to the dino, at its own height, facing the viewer.
		AssertNear(new Vector3(0, 1.5f, 15f), presenter.transform.position, 0.05f);
		// The presenter faces back toward the viewer at the origin.
		AssertNear(Vector3.back, presenter.transform.forward);
		Engine.Run(3.8f);
		Assert.Null(player.m_strFileName);
		Engine.Run(0.3f);
		// The first clip loads between 3.8 s and 4.1 s after the presenter appears.
		Assert.Equal(FirstClip, player.m_strFileName);
		Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, player.GetCurrentState());
		Assert.True(player.GetComponent<Renderer>().enabled);

		// Allows up to 60 * 12, more than the default, for the first clip to end and the captions
		// to appear.
		Assert.True(Engine.RunUntil(() => Caption("Titel") != null, 60 * 12));
		Assert.Equal(new[] { dino.Location, dino.Age + " miljoen jaar geleden" }, new[] { Caption("Titel"), Caption("OnderTitel") });
		Assert.True(voice.isPlaying && voice.clip == voices[0]);
		// While the voice line plays, the video screen is hidden.
		Assert.False(player.GetComponent<Renderer>().enabled);
		float windowEnd = Time.time;

		Assert.True(Engine.RunUntil(() => player.m_strFileName != FirstClip));
		// The 2 s voice line, then the 5 s break.
		Assert.InRange(Time.time - windowEnd, 6.95f, 7.2f);
		// The next clip is one of the dino's sorted videos after the first.
		Assert.Contains(player.m_strFileName, dino.SortedVideos.Skip(1));
		Assert.True(Engine.RunUntil(() => Caption("Titel") == dino.Name, 60 * 15));
		Assert.Equal("familie : " + dino.Family, Caption("OnderTitel"));
		// The second caption pair comes with the second voice clip.
		Assert.Same(voices[1], voice.clip);
	}

	[Theory]
	[InlineData(30f, 0f, true)]
	[InlineData(10f, 0f, false)]
	[InlineData(30f, 60f, false)]
	public void PresenterPlaysALaterClipOnlyAfterTheBreakWhenTheViewerLooksAtAFarDino(float distance, float viewerYaw, bool plays)
	{
		DalrarixManager presenter = PresenterInSafari(distance, viewerYaw);
		MediaPlayerCtrl player = Player(presenter);
		Assert.True(Engine.RunUntil(() => Caption("Titel") != null));
		// Captions are up; 4.9 s later the first clip is still set, and 0.3 s after that a later
		// clip may load.
		Engine.Run(4.9f);
		Assert.Equal(FirstClip, player.m_strFileName);
		Engine.Run(0.3f);
		// Only the far (30) dino with the viewer facing it (yaw 0) starts a later clip. Both 10
		// and a 60 degree turn keep the first clip.
		Assert.Equal(plays, player.m_strFileName != FirstClip);
	}

	[Theory]
	[InlineData(3f, null)]
	[InlineData(6f, FirstClip)]
	public void PresenterStopsOnceAFadeStarts(float fadeAt, string loaded)
	{
		DalrarixManager presenter = PresenterInSafari(30);
		// A fade at 3 s comes before the first clip loads, and at 6 s after, which is why the
		// expected file name is null or FirstClip.
		Engine.Run(fadeAt);
		presenter.StartFadeIn();
		Engine.Run(1.5f);
		presenter.EndFadeIn();
		Engine.Run(20f);

		MediaPlayerCtrl player = Player(presenter);
		Assert.Equal(loaded, player.m_strFileName);
		// Even 20 s after the fade, the player is not ready and no caption is shown.
		Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.NOT_READY, player.GetCurrentState());
		Assert.Null(Caption("Titel"));
	}

	[Fact]
	public void PresenterPlaysEachClipWhenEveryLoadTakesSomeFrames()
	{
		// Each clip load takes 45 frames.
		MediaPlayerCtrl.LoadFrames = 45;
		Renderer screen = Player(PresenterInSafari(30)).GetComponent<Renderer>();
		Engine.Frame();
		for (int clip = 0; clip < 3; clip++)
		{
			// Each of three clips must show its screen within 60 * 8, then hide it within 60 * 15.
			Assert.True(Engine.RunUntil(() => screen.enabled, 60 * 8), "clip " + clip);
			Assert.True(Engine.RunUntil(() => !screen.enabled, 60 * 15));
		}
	}

	[Fact]
	public void PresenterKeepsTheSecondCaptionUpThoughItFollowsTheFirstWithin15Seconds()
	{
		PresenterInSafari(30, 0, "Brontosaurus");
		Dino dino = Resources.Load<Dino>("Dinos/Brontosaurus");
		Assert.True(Engine.RunUntil(() => Caption("Titel") != null));
		float first = Time.time;
		Assert.True(Engine.RunUntil(() => Caption("Titel") == dino.Name, 60 * 15));
		// In the Brontosaurus scene the second caption arrives 13 to 15 s after the first.
		Assert.InRange(Time.time - first, 13f, 15f);
		Engine.Run(6f);
		Assert.Equal(dino.Name, Caption("Titel"));
		// Six seconds later the second caption is still up at full alpha.
		Assert.Equal(1f, GameObject.Find("Titel").GetComponent<TextMesh>().color.a, 2);
	}

	// ---- Scene visuals

	static void AssertColor(Color expected, Color actual, float tolerance = 0.02f)
	{
		// Sums the absolute differences of all four channels, alpha included, against a 0.02
		// default.
		Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) + Mathf.Abs(expected.a - actual.a) < tolerance,
			"expected " + expected + " got " + actual);
	}

	[Fact]
	public void SceneFadesBringTheSkyAndScreensInAndOut()
	{
		GameObject sky = Host.Make("Sky");
		Material skyMaterial = sky.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sky"));
		// Fade over 2 s toward red atmosphere, green fog and a fog end of 200.
		Add<WorldFade>(sky, "Duration", 2f, "atmosphereColor", Color.red, "GroundFogColor", Color.green, "fogEnd", 200f);

		Active("Eye").AddComponent<Camera>().gameObject.AddComponent<TALROVANRenderEventDispatcher>();
		GameObject cover = Host.Make("ScreenFade");
		var coverMaterial = new Material(Shader.Find("Unlit/Transparent"));
		var screenFade = Add<VRMenuScreenFade>(cover, "material", coverMaterial, "color", Color.black);
		var ambience = Host.Make("Ambience", cover.transform).AddComponent<AudioSource>();
		ambience.volume = 0.8f;

		var canvas = Host.Make("Canvas").AddComponent<CanvasTransitionFade>();
		Text text = Host.Make("Tap").AddComponent<Text>();
		Add<TextColorPulser>(text.gameObject, "defaultColor", Color.white, "pulseColor", Color.red, "duration", 1f);
		Image tutorial = Host.Make("Tutorial").AddComponent<Image>();
		tutorial.color = new Color(1, 1, 1, 0.8f);
		tutorial.gameObject.AddComponent<UITutorialFade>();
		foreach (GameObject go in new[] { sky, cover, canvas.gameObject, text.gameObject, tutorial.gameObject }) go.SetActive(true);
		CanvasGroup group = canvas.GetComponent<CanvasGroup>();

		Engine.Frame();
		// At the first frame the atmosphere is black, the canvas is transparent and the tutorial
		// is hidden.
		AssertColor(Color.black, skyMaterial.GetColor("_atmosphere"));
		Assert.Equal(0f, group.alpha);
		Assert.False(tutorial.enabled);
		Engine.Run(1f);
		// At 1 s of the 2 s fade the atmosphere is halfway from black to red, giving (0.5, 0, 0,
		// 1).
		AssertColor(new Color(0.5f, 0, 0, 1), skyMaterial.GetColor("_atmosphere"));
		Assert.Equal(200f, RenderSettings.fogEndDistance, 1);
		// The ambience is at half of 0.8, and the cover at half alpha, which is the same progress.
		Assert.Equal(0.4f, ambience.volume, 1);
		AssertColor(new Color(0, 0, 0, 0.5f), coverMaterial.color);
		Assert.Equal(1f, group.alpha);
		// With a 1 s pulse duration, the text is at the pulse colour after 1 s.
		AssertColor(Color.red, text.color);
		Engine.Run(1f);
		AssertColor(Color.red, skyMaterial.GetColor("_atmosphere"));
		AssertColor(Color.green, RenderSettings.fogColor);
		Assert.Equal(0.8f, ambience.volume, 3);
		// At 2 s the fades are complete, and the text has pulsed back to white.
		AssertColor(Color.white, text.color, 0.1f);

		screenFade.FadeOut();
		canvas.StartFadeIn();
		Engine.Run(1f);
		// One second into the fade-out the ambience is back at half volume.
		Assert.Equal(0.4f, ambience.volume, 1);
		// The canvas fade-in ends fully transparent and no longer interactable.
		Assert.True(group.alpha == 0 && !group.interactable);

		// The tutorial image shows 3 s after the start, fading to its own alpha, until tapped.
		Engine.Run(0.2f);
		Assert.True(tutorial.enabled);
		// At 4.2 s the tutorial alpha has reached the image's own 0.8.
		Engine.Run(1f);
		Assert.Equal(0.8f, tutorial.color.a, 2);
		Tap(10, 10);
		Engine.Run(1.1f);
		// 1.1 s after the tap the tutorial image is disabled.
		Assert.False(tutorial.enabled);
	}

	[Fact]
	public void ShadowProjectorFollowsTheDinoAndCameraAndDebugHelpersDoTheirPart()
	{
		GameObject dino = Host.Make("TRex");
		var skin = Host.Make("Body", dino.transform).AddComponent<SkinnedMeshRenderer>();
		skin.sharedMaterial = new Material(Shader.Find("Dino"));
		Transform pelvis = Host.Make("Pelvis", skin.transform).transform;
		dino.SetActive(true);
		Camera main = Active("Main").AddComponent<Camera>();
		main.gameObject.tag = "MainCamera";

		GameObject shadow = Host.Make("Shadow");
		shadow.AddComponent<MeshFilter>();
		shadow.AddComponent<ParentConstraint>();
		shadow.AddComponent<DinoShadowProjector>().targetDinoGO = dino;
		Transform light = Host.Make("Light", shadow.transform).AddComponent<TransformBasedLightDirection>().transform;
		Camera shadowCam = Host.Make("ShadowCam", shadow.transform).AddComponent<Camera>();
		shadowCam.gameObject.AddComponent<ShadowTextureRenderer>();
		shadowCam.gameObject.AddComponent<DynamicShadowProjFPSLimiter>();
		Transform projector = Host.Make("Projector", shadow.transform).AddComponent<ParentConstraint>().transform;
		projector.gameObject.AddComponent<Projector>();
		projector.position = new Vector3(0, 5, 0);
		shadow.SetActive(true);

		// The projector moves the dino's skinned mesh onto the "Dinos" layer.
		Assert.Equal(LayerMask.NameToLayer("Dinos"), skin.gameObject.layer);
		// The view clip test uses only the MainCamera-tagged camera.
		Assert.Equal(new[] { main }, shadowCam.GetComponent<ShadowTextureRenderer>().camerasForViewClipTest);
		Assert.Same(skin.transform, shadowCam.GetComponent<DrawTargetObject>().target);
		int rendered = 0;
		// The check runs before each of the 60 frames, counting the frames in which the shadow
		// camera is enabled.
		for (int i = 0; i < 60; i++, Engine.Frame()) if (shadowCam.enabled) rendered++;
		// The shadow camera renders at 15 of 60 frames a second.
		Assert.InRange(rendered, 14, 16);
		pelvis.position = new Vector3(3, 0, 4);
		pelvis.rotation = Quaternion.Euler(0, 90, 0);
		light.rotation = Quaternion.Euler(90, 0, 0);
		Engine.Frame();
		// The projector takes the pelvis's x and z but keeps its own height of 5.
		AssertNear(new Vector3(3, 5, 4), projector.position);
		// The pelvis yawed 90 degrees turns the projector to face world right.
		AssertNear(Vector3.right, projector.forward);
		// A light pitched 90 degrees about x points straight down, and its direction is written to
		// the dino material.
		AssertNear(Vector3.down, skin.sharedMaterial.GetVector("_LightDirection"));

		// The main camera renders nothing, from far away, and is back in place for everything else.
		var renderPositions = new List<Vector3>();
		main.gameObject.AddComponent<BypassRenderMainCam>();
		// Records the camera position at each pre-render.
		main.gameObject.AddComponent<TALROVANRenderEventDispatcher>().PreRender += (e, a) => renderPositions.Add(a.position);
		GameObject poster = Active("Poster");
		// At z 10 the poster is in front of the main camera at the origin.
		poster.transform.position = new Vector3(0, 0, 10);
		var trigger = Add<PosterAnimationTrigger>(Active("PosterTrigger"), "GO", Active("PosterAnimation"), "Trexrenderer", poster.AddComponent<MeshRenderer>());
		Camera ui = Active("UICam").AddComponent<Camera>(), ar = Host.Make("ARCam").AddComponent<Camera>();
		ar.fieldOfView = 30;
		Add<ARUICamera>(Host.Make("ARUI"), "uiCamera", ui, "arCamera", ar).gameObject.SetActive(true);
		GameObject gizmo = Host.Make("Gyro");
		Transform gravity = Host.Make("gravity", gizmo.transform).transform, attitude = Host.Make("attitude", gizmo.transform).transform;
		gizmo.AddComponent<DebugGyroGizmo>();
		var smooth = Host.Make("Smooth").AddComponent<SmoothQuaternionTest>();
		var values = Host.Make("Values").AddComponent<SmoothValuesTest>();
		foreach (GameObject go in new[] { gizmo, smooth.gameObject, values.gameObject }) go.SetActive(true);
		Input.gyro.enabled = true;
		Engine.SetGyro(Quaternion.Euler(10, 20, 30), new Vector3(0, -9.8f, 0));
		Engine.Frame();
		// During rendering the camera is moved to x 100000.
		Assert.Equal(100000f, renderPositions.Last().x);
		AssertNear(Vector3.zero, main.transform.position);
		// Afterwards it is back at the origin with a culling mask of -1, which is every layer.
		Assert.Equal(-1, main.cullingMask);
		Assert.True(trigger.GO.activeSelf);
		// The UI camera's projection matches the AR camera's 30 degree one.
		Assert.Equal(ar.projectionMatrix.m11, ui.projectionMatrix.m11);
		Assert.True(Quaternion.Euler(10, 20, 30) == attitude.localRotation);
		// The gravity child's local rotation equals Euler(0, -9.8, 0), the gravity vector read as
		// angles.
		Assert.True(Quaternion.Euler(0, -9.8f, 0) == gravity.localRotation);
		poster.transform.position = new Vector3(0, 0, -10);
		ar.fieldOfView = 60;
		Engine.Frame();
		// With the poster behind the camera, the trigger deactivates the animation object.
		Assert.False(trigger.GO.activeSelf);
		// Within this frame the UI camera does not take on the AR camera's new 60 degree field of
		// view.
		Assert.NotEqual(ar.projectionMatrix.m11, ui.projectionMatrix.m11);

		Assert.True(Quaternion.identity == smooth.transform.rotation);
		// A single press of space starts the smoothing motion away from identity.
		Engine.PressKey(KeyCode.Space);
		Engine.Frame();
		Engine.ReleaseKey(KeyCode.Space);
		Engine.Run(30f);
		Quaternion settled = smooth.transform.rotation;
		Engine.Run(1f);
		// After 30 s the rotation has settled on a value other than identity and no longer
		// changes.
		Assert.True(settled == smooth.transform.rotation && !(settled == Quaternion.identity));
		Engine.ReleaseMouse(0);
		// OnGUI is called directly; the log check in Dispose catches any exception it logs.
		values.gameObject.SendMessage("OnGUI");
		Engine.Frame();
	}

	[Fact]
	public void ParentConstraintKeepsTheChildsOwnTurnAndLetsGoWhenDisabled()
	{
		Transform parent = Active("Parent").transform;
		parent.rotation = Quaternion.Euler(0, 90, 0);
		Active("Eye").AddComponent<Camera>().gameObject.AddComponent<TALROVANRenderEventDispatcher>();
		GameObject child = Host.Make("Child");
		child.transform.rotation = Quaternion.Euler(30, 0, 0);
		// The constraint is hooked to the render dispatchers, which is why an Eye camera with a
		// dispatcher is created.
		var constraint = Add<ParentConstraint>(child, "HookTALROVANRenderDispatchers", true, "parent", parent);
		child.SetActive(true);
		Engine.Frame();
		// The child keeps its own 30 degree pitch despite the parent's 90 degree yaw.
		Assert.True(Quaternion.Euler(30, 0, 0) == child.transform.rotation);

		constraint.enabled = false;
		Engine.Frame();
		parent.position = Vector3.one;
		Engine.Frame();
		// Once disabled, the constraint no longer moves the child when the parent moves.
		AssertNear(Vector3.zero, child.transform.position);
	}

	// ---- Collision forwarding

	[Fact]
	public void CollisionAndTriggerMessagesReachTheHookedCallbacksAndTheParents()
	{
		GameObject herd = Active("Herd");
		GameObject dino = Host.Make("Dino", herd.transform);
		dino.AddComponent<BoxCollider>();
		GameObject foot = Host.Make("Foot", dino.transform);
		foot.AddComponent<BoxCollider>();
		foot.AddComponent<BubbleCollisionEvents>();
		var got = new List<string>();
		ColliderEventHook.AttachCollisionEnterListener(herd, c => got.Add("herd hit " + c.collider.name));
		ColliderEventHook hook = ColliderEventHook.AttachCollisionEnterListener(dino, c => got.Add("dino hit " + c.collider.name));
		// Attaching a second kind of listener reuses the same hook on that object, so it keeps one
		// hook.
		Assert.Same(hook, ColliderEventHook.AttachTriggerEnterListener(dino, c => got.Add("dino enters " + c.name)));
		ColliderEventHook.AttachTriggerExitListener(dino, c => got.Add("dino leaves " + c.name));
		Assert.Single(dino.GetComponents<ColliderEventHook>());

		GameObject rock = Active("Rock");
		// Sends the collision message by hand to the foot, whose bubbling component forwards it to
		// its parents.
		foot.SendMessage("OnCollisionEnter", new Collision(rock.AddComponent<SphereCollider>()));
		GameObject water = Active("Water");
		// Water at z 0.5 overlaps the dino's box, so the next frame raises a trigger enter.
		water.transform.position = new Vector3(0, 0, 0.5f);
		water.AddComponent<BoxCollider>().isTrigger = true;
		Engine.Frame();
		water.transform.position = new Vector3(0, 0, 10);
		Engine.Frame();
		// The dino's hook fires before the herd's, nearest first, and then the enter and exit come
		// from the dino's own collider.
		Assert.Equal(new[] { "dino hit Rock", "herd hit Rock", "dino enters Water", "dino leaves Water" }, got);
	}

	[Theory]
	[InlineData(1, "Dino")]
	[InlineData(2, "Dino Herd")]
	[InlineData(-1, "Dino Herd")]
	[InlineData(0, "")]
	public void TriggerEnterAndExitBubbleUpTheGivenNumberOfLevels(int levels, string reached)
	{
		GameObject herd = Active("Herd");
		GameObject dino = Host.Make("Dino", herd.transform);
		GameObject tail = Host.Make("Tail", dino.transform);
		tail.AddComponent<SphereCollider>();
		// levels sets how many ancestors receive the tail's events: 1 reaches Dino, 2 and -1 both
		// reach Dino and Herd, and 0 reaches none.
		tail.AddComponent<BubbleTriggerEvents>().levels = levels;
		var got = new List<string>();
		foreach (GameObject go in new[] { herd, dino })
		{
			ColliderEventHook.AttachTriggerEnterListener(go, c => got.Add("enter " + go.name));
			ColliderEventHook.AttachTriggerExitListener(go, c => got.Add("exit " + go.name));
		}
		GameObject water = Active("Water");
		water.AddComponent<BoxCollider>().isTrigger = true;
		Engine.Frame();
		water.transform.position = new Vector3(0, 0, 10);
		Engine.Frame();
		// RemoveEmptyEntries turns "" into an empty array, so the expected list is empty too.
		string[] names = reached.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// All enter messages arrive, nearest parent first, before any exit messages.
		Assert.Equal(names.Select(n => "enter " + n).Concat(names.Select(n => "exit " + n)), got);
	}

	// ---- Debug drawing

	[Fact]
	public void GizmosOfTheArenaAndTriggersDrawWithoutError()
	{
		GameObject arena = Host.Make("Arena");
		arena.AddComponent<Arena>();
		Host.Make("Wall", arena.transform).AddComponent<BoxCollider>().size = new Vector3(10, 2, 1);
		Host.Make("Rock", arena.transform).AddComponent<SphereCollider>();
		GameObject path = Host.Make("Path");
		path.AddComponent<ForcePathTrigger>();
		Host.Make("Entry", path.transform).AddComponent<BoxCollider>();
		GameObject poi = Host.Make("PointOfInterest");
		poi.AddComponent<BoxCollider>();
		poi.AddComponent<PointOfInterestTrigger>();
		Host.Make("LookHere", poi.transform).transform.localPosition = new Vector3(2, 0, 3);
		GameObject direction = Host.Make("Direction");
		direction.AddComponent<BoxCollider>();
		direction.AddComponent<ForceDirectionalMovementTrigger>();
		GameObject[] roots = { arena, path, poi, direction };
		foreach (GameObject go in roots) go.SetActive(true);
		Engine.Frame();

		// The gizmo calls pass if nothing they log mentions an exception.
		foreach (GameObject go in roots) go.SendMessage("OnDrawGizmos");
		DebugHelper.DrawExclamation(Vector3.up, Color.red);
		var rock = arena.GetComponentInChildren<SphereCollider>();
		DebugHelper.DrawCollider(rock, Color.white);
		rock.transform.localScale = Vector3.one * 2;
		// A default sphere collider has radius 0.5, so at scale 2 its bounds measure 2 on each
		// axis.
		Assert.Equal(Vector3.one * 2, DebugHelper.GetSphereColliderBounds(rock).size);
		// The four draw helpers share one signature: position, rotation, scale, colour, an owner
		// passed as null here, and 2f.
		foreach (var draw in new Action<Vector3, Quaternion, Vector3, Color, GameObject, float>[] { DebugHelper.DrawTorus, DebugHelper.DrawTube, DebugHelper.DrawCapsule, DebugHelper.DrawPlane })
			draw(Vector3.zero, Quaternion.identity, Vector3.one, Color.white, null, 2f);
	}
}
