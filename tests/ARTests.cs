using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HedgehogTeam.EasyTouch;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using Object = UnityEngine.Object;

public class ARTests : EngineTest
{
	/// <summary>
	/// A straight line from (0, 0) to (1, 1) with slope 1 at both ends, so an animation driven by
	/// it progresses in proportion to time.
	/// </summary>
	static readonly AnimationCurve Linear = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
	/// <summary>
	/// The three AR buttons that BuildAR creates and that the transition test slides in and out.
	/// </summary>
	static readonly string[] ButtonNames = { "r_VerzamelingButton", "r_FotoButton", "r_BtnFrontFacingCamera" };
	/// <summary>
	/// Prefabs Hamster0 to Hamster2, made by Boot and handed to the hamster spawners in BuildAR; an
	/// instance is named after its prefab with (Clone) appended, as the hamster tests expect.
	/// </summary>
	GameObject[] hamsterPrefabs;

	/// <summary>
	/// Resolves through the first context's injection binder; with the strange stub an unbound type
	/// gives null, so the call that follows fails with a NullReferenceException.
	/// </summary>
	static T Signal<T>() { return Context.firstContext.injectionBinder.GetInstance<T>(); }

	/// <summary>
	/// First throws InvalidOperationException when no Dino asset has that Name.
	/// </summary>
	static Dino D(string name) { return Resources.LoadAll<Dino>(string.Empty).First(d => d.Name == name); }

	/// <summary>
	/// GameObject.Find skips inactive objects, so null here means the object is inactive or
	/// destroyed; the tests use this to check what is shown.
	/// </summary>
	static GameObject Find(string name) { return GameObject.Find(name); }

	/// <summary>
	/// Takes name and value pairs, so ("duration", 0.5f) sets field duration; an odd count leaves
	/// the last name without a value and fields[i + 1] throws.
	/// </summary>
	static T Set<T>(T c, params object[] fields) where T : Component
	{
		for (int i = 0; i < fields.Length; i += 2) Engine.SetField(c, (string)fields[i], fields[i + 1]);
		return c;
	}

	/// <summary>
	/// Adds a RectTransform at anchored y and, by default, an Image, which as a Graphic is what the
	/// EventSystem stub's RaycastAll can hit.
	/// </summary>
	static RectTransform Rect(string name, Transform parent, float y = 0, bool image = true)
	{
		GameObject go = Host.Make(name, parent);
		var rt = go.AddComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(0, y);
		if (image) go.AddComponent<Image>();
		return rt;
	}

	/// <summary>A Unity Button reacts to a click only while enabled and interactable.</summary>
	static void Click(GameObject go)
	{
		// Throws NullReferenceException when neither go nor its children hold a Button.
		var b = go.GetComponentInChildren<Button>();
		if (b.enabled && b.interactable) b.onClick.Invoke();
	}

	/// <summary>
	/// Gives one frame with mouse button 0 held and one after it is released, so input read once a
	/// frame sees both the press and the release.
	/// </summary>
	static void Tap()
	{
		Engine.PressMouse(0);
		Engine.Frame();
		Engine.ReleaseMouse(0);
		Engine.Frame();
	}

	static GameObject MakeHamster(string name)
	{
		GameObject h = Host.Make(name);
		h.AddComponent<Animator>();
		h.AddComponent<MeshRenderer>();
		// Each voice clip has 44100 samples at 44100 Hz, so it lasts one second; the talk tests
		// count on that length.
		Set(h.AddComponent<HamsterTalk>(), "VoiceClips", Enumerable.Range(1, 3).Select(i => AudioClip.Create("hi" + i, 44100, 1, 44100, false)).ToList());
		return h;
	}

	void Boot()
	{
		Host.Boot();
		hamsterPrefabs = Enumerable.Range(0, 3).Select(i => Engine.Prefab(MakeHamster("Hamster" + i), null)).ToArray();
		// Each scene whose name starts with AR is filled on load, with the hamster content only
		// for ARHamsters; any other AR scene, such as ARDinos, gets the dino content.
		SceneManager.sceneLoaded += (s, m) => { if (s.name.StartsWith("AR")) BuildAR(s.name == "ARHamsters"); };
	}

	/// <summary>Loads the AR scene through the app's signal and runs until the transition overlay is gone.</summary>
	static void LoadAR(MenuLoadType type, bool front)
	{
		// ARNoDalrarix is the load type used here; the transition test uses SceneLoadType.AR
		// instead and waits for FinishLoadSceneSignal.
		Signal<LoadARSceneSignal>().Dispatch(new TransitionData(null, type, SceneLoadType.ARNoDalrarix, front));
		RunUntilOverlayGone();
	}

	static void RunUntilOverlayGone()
	{
		// RunUntil reports whether the condition came true, and a false fails the test, so a
		// transition that never ends is caught here.
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<SafariCrossSceneTransition>() == null));
	}

	/// <summary>What the AR scenes hold besides the MenuRoot: buttons, the AR view with both cameras, the target,
	/// the card unlocker (dinos) or the hamster selector and tutorial (hamsters), and one trackable card per dino.</summary>
	void BuildAR(bool hamsters)
	{
		GameObject root = Host.Make("AR");
		foreach (string name in ButtonNames)
		{
			// Each button rests at anchored y 40, the place the transition test expects once the
			// buttons have come in.
			RectTransform b = Rect(name, root.transform, 40);
			b.sizeDelta = new Vector2(200, 120);
			b.gameObject.AddComponent<Button>();
			Set(b.gameObject.AddComponent<ButtonInAnimation>(), "duration", 0.5f, "animation", Linear, "isTriggered", true);
			Set(b.gameObject.AddComponent<ButtonOutAnimation>(), "duration", 0.5f, "animation", Linear);
		}
		GameObject view = Host.Make("ARView", root.transform);
		view.AddComponent<CanvasGroup>();
		view.AddComponent<ARCameraFocus>();
		Host.Make("Share", root.transform).AddComponent<ARShareHandler>();
		// Both cameras carry the MainCamera tag and a VuforiaBehaviour, whose OnEnable restarts
		// the object tracker; the load theory expects only the camera for the chosen side to stay
		// findable.
		var cams = new[] { "ARCamBack", "ARCamFront" }.Select(n =>
		{
			GameObject cam = Host.Make(n, view.transform);
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.AddComponent<VuforiaBehaviour>();
			return cam;
		}).ToArray();
		GameObject error = Host.Make("ARError", root.transform);
		error.AddComponent<ARErrorHandler>();
		// Starts inactive; the load theory expects ReportInitError on the active camera to make it
		// findable.
		error.SetActive(false);
		GameObject setup = Host.Make("FrontSetup", view.transform);
		// FrontSetup sits under ARView and is handed to ARView; in the hamster scene it parents
		// the Poser, which the load theory expects only with the front camera.
		Set(view.AddComponent<ARView>(), "ARCamBack", cams[0], "ARCamFront", cams[1], "arErrorHandler", error.GetComponent<ARErrorHandler>(), "HamsterFrontFacingSetup", setup);

		RectTransform target = Rect("ARTarget", root.transform, 0, false);
		Rect("r_Icon", target);
		// Four borders at plus or minus 300 on x and 200 on y around the target; the transition
		// test expects the first, at (300, 0), active there with alpha 0.75.
		foreach (var p in new[] { new Vector2(300, 0), new Vector2(-300, 0), new Vector2(0, 200), new Vector2(0, -200) })
			Rect("Border", target).anchoredPosition = p;
		Set(target.gameObject.AddComponent<ARTarget>(), "displayTargetDelay", 1f, "animationCurve", Linear);
		Set(Host.Make("Tutorial", root.transform).AddComponent<UITutorialFade>(), "playOnStart", false, "startupDelay", 0f, "showDuration", 2f);

		if (hamsters)
		{
			RectTransform selector = Rect("Selector", root.transform, 0, false);
			RectTransform group = Rect("Group", selector, 0, false);
			group.gameObject.AddComponent<CanvasGroup>();
			// Portraits stack at y 0, -200 and -400; after Portrait2 is tapped the test expects it
			// at 0 and Portrait0 at -400.
			var portraits = Enumerable.Range(0, 3).Select(i => Rect("Portrait" + i, group, -200 * i)).ToArray();
			RectTransform hint = Rect("ScanHint", root.transform);
			var hs = Set(selector.gameObject.AddComponent<HamsterSelector>(), "portraits", portraits, "scanHintContainer", hint);
			// The foreach variable is fresh in each iteration in C# 5 and later, so each listener
			// passes its own portrait.
			foreach (RectTransform p in portraits) Host.Make("Button", p).AddComponent<Button>().onClick.AddListener(() => hs.OnPortraitTap(p));
			GameObject card = Host.Make("HamsterCard", root.transform);
			card.AddComponent<TrackableBehaviour>();
			Set(card.AddComponent<HamsterTrackableEventHandler>(), "hamsterPrefabs", hamsterPrefabs);
			card.AddComponent<HamsterRepeatIntro>();
			GameObject poser = Host.Make("Poser", setup.transform);
			// z 5 is also the depth the gesture test uses in ScreenToWorldPoint to predict where a
			// drag puts the poser.
			poser.transform.position = new Vector3(0, 0, 5);
			Set(poser.AddComponent<HamsterGesturePoser>(), "cam", cams[1].GetComponent<Camera>(), "hamsterPrefabs", hamsterPrefabs, "hamsterOrientation", Vector3.zero);
			GameObject tutorial = Host.Make("HamsterTutorial", root.transform);
			Host.Make("Group", tutorial.transform).AddComponent<CanvasGroup>();
			tutorial.AddComponent<HamsterTutorial>();
		}
		else
		{
			GameObject unlocker = Host.Make("CardUnlocker", root.transform);
			// This card button is what ShownCards counts, and Click on a shown card reaches it
			// through GetComponentInChildren.
			Rect("Button", Rect("r_Card", unlocker.transform)).gameObject.AddComponent<Button>();
			Rect("r_Foot", Rect("r_FootContainer", unlocker.transform));
			GameObject explosion = Host.Make("r_ExplosionEffect", root.transform);
			Rect("r_Radial", explosion.transform);
			Rect("r_Ray", explosion.transform);
			foreach (string n in new[] { "r_CardIndraaienUnlock", "r_CardWegdraaien" })
				Host.Make(n, root.transform).AddComponent<AudioSource>().clip = AudioClip.Create(n, 44100, 1, 44100, false);
			unlocker.AddComponent<CardUnlocker>();
			// One card per Dino asset, named Card_ plus the dino's Name, which Track, Card and
			// Model use to find it.
			foreach (Dino d in Resources.LoadAll<Dino>(string.Empty))
			{
				GameObject card = Host.Make("Card_" + d.Name, root.transform);
				Host.Make("Model", card.transform).AddComponent<MeshRenderer>();
				card.AddComponent<TrackableBehaviour>();
				Set(card.AddComponent<DinoTrackableEventHandler>(), "dino", d);
			}
		}
		// Activated last, after every Set above has written its fields.
		root.SetActive(true);
	}

	static TrackableBehaviour Card(string name) { return Find(name).GetComponent<TrackableBehaviour>(); }

	static ObjectTracker Tracker { get { return TrackerManager.Instance.GetTracker<ObjectTracker>(); } }

	/// <summary>
	/// GetComponentsInChildren skips inactive children by default, so a hidden card gives an empty
	/// array.
	/// </summary>
	static Button[] ShownCards() { return Find("CardUnlocker").GetComponentsInChildren<Button>(); }

	static Renderer Model(string dino) { return Find("Card_" + dino).GetComponentInChildren<Renderer>(); }

	static void Track(string card, bool found = true)
	{
		// SetStatus returns false and drops the change while the object tracker is stopped; Track
		// ignores that, so tracking a card during a pause has no effect, which the paused-scanning
		// test relies on.
		Card(card).SetStatus(found ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
	}

	static void AssertRotation(Quaternion expected, Transform t)
	{
		// Compares within 0.1 degrees and prints both Euler forms on failure.
		Assert.True(Quaternion.Angle(expected, t.localRotation) < 0.1f, expected.eulerAngles + " vs " + t.localEulerAngles);
	}

	[Fact]
	public void ARViewFlipsTheCameraAndLeavesForTheCollectionWithTheLastScannedDino()
	{
		Boot();
		LoadAR(MenuLoadType.Dinosaurs, false);
		Assert.Equal("ARDinos", SceneManager.GetActiveScene().name);
		Assert.True(Find("ARCamBack").activeSelf);
		Assert.Null(Find("ARCamFront"));

		// The flip goes through the transition overlay, after which only the front camera is
		// findable.
		Click(Find("r_BtnFrontFacingCamera"));
		RunUntilOverlayGone();
		Assert.NotNull(Find("ARCamFront"));
		Assert.Null(Find("ARCamBack"));

		Track("Card_Brontosaurus");
		// Four seconds let the unlock flow end with scanning running again, as the unlock test
		// sees from 3.3 s on; leaving must then carry this dino, the normal menu load and the
		// front-camera flag.
		Engine.Run(4);
		Assert.True(Tracker.IsActive);
		TransitionData left = null;
		Signal<LoadMenuSceneSignal>().AddListener(d => left = d);
		Click(Find("r_VerzamelingButton"));
		Assert.Same(D("Brontosaurus"), left.Dino);
		Assert.Equal(SceneLoadType.ToMenu2DNormal, left.LoadType);
		Assert.True(left.ARFrontFacingCamera);
		// Leaving stops scanning at once, and within 0.6 s ARView's CanvasGroup has faded to 0.
		Assert.False(Tracker.IsActive);
		Engine.Run(0.6f);
		Assert.Equal(0f, Find("ARView").GetComponent<CanvasGroup>().alpha, 3);
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Menu2D"));
	}

	[Theory]
	[InlineData(MenuLoadType.Dinosaurs, false)]
	[InlineData(MenuLoadType.Dinosaurs, true)]
	[InlineData(MenuLoadType.Hamsters, false)]
	[InlineData(MenuLoadType.Hamsters, true)]
	public void TheLoadPicksTheCameraAndHamsterSetupNamesPhotosForTheModeAndWatchesCameraErrors(MenuLoadType type, bool front)
	{
		Boot();
		LoadAR(type, front);
		bool hamsters = type == MenuLoadType.Hamsters;
		GameObject cam = Find(front ? "ARCamFront" : "ARCamBack");
		Assert.NotNull(cam);
		Assert.Null(Find(front ? "ARCamBack" : "ARCamFront"));
		// Only hamsters on the front camera use normal focus and have no ARTarget; every other
		// case uses continuous autofocus and keeps it.
		Assert.Equal(hamsters && front ? CameraDevice.FocusMode.FOCUS_MODE_NORMAL : CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.CurrentFocusMode);
		Assert.Equal(!(hamsters && front), Find("ARTarget") != null);
		if (hamsters)
		{
			Assert.Equal(front, Find("Poser") != null);
			Assert.Equal(!front, Find("HamsterCard") != null);
		}

		string dir = Application.persistentDataPath;
		Directory.CreateDirectory(dir);
		// Leftover photos are removed first so that Assert.Single sees only the file this click
		// saves, named with a Hamster_ or Dino_ prefix.
		foreach (string old in Directory.GetFiles(dir, "*_*.png")) File.Delete(old);
		Click(Find("r_FotoButton"));
		File.Delete(Assert.Single(Directory.GetFiles(dir, "*_*.png"), f => Path.GetFileName(f).StartsWith(hamsters ? "Hamster_" : "Dino_")));

		Assert.Null(Find("ARError"));
		cam.GetComponent<VuforiaBehaviour>().ReportInitError(VuforiaUnity.InitError.INIT_NO_CAMERA_ACCESS);
		Assert.NotNull(Find("ARError"));
	}

	[Fact]
	public void ACardTrackedForASecondAndAHalfUnlocksItsDinoOrShowsItWhenUnlocked()
	{
		Boot();
		LoadAR(MenuLoadType.Dinosaurs, false);
		Transform target = Find("ARTarget").transform;
		// Timeline from this track: at 1 s the target is scaling and the dino still locked; at
		// 1.55 s, just past 1.5, it is unlocked with the target back at scale one, scanning paused
		// and the card shown with the dino's sprite; at 2.3 s the card is at full width; at 3.3 s
		// scanning runs again; at 3.8 s the card is gone.
		Track("Card_Brontosaurus");
		Engine.Run(1f);
		Assert.NotEqual(Vector3.one, target.localScale);
		Assert.False(D("Brontosaurus").IsUnlocked);
		Engine.Run(0.55f);
		// The unlock is stored as PlayerPrefs key unlocked_ plus the dino name, set to 1.
		Assert.Equal(1, PlayerPrefs.GetInt("unlocked_Brontosaurus"));
		Assert.Equal(Vector3.one, target.localScale);
		Assert.False(Tracker.IsActive);
		Assert.NotNull(Find("r_ExplosionEffect"));
		Assert.True(Find("r_CardIndraaienUnlock").GetComponent<AudioSource>().isPlaying);
		Transform card = Assert.Single(ShownCards()).transform.parent;
		Assert.Same(D("Brontosaurus").CardSprite, card.GetComponent<Image>().sprite);
		Engine.Run(0.75f);
		Assert.Equal(1f, card.localScale.x, 3);
		Engine.Run(1f);
		Assert.True(Tracker.IsActive);
		Engine.Run(0.5f);
		Assert.Empty(ShownCards());

		Track("Card_Brontosaurus", false);
		Assert.False(Model("Brontosaurus").enabled);
		// For T-Rex the test expects the model shown without a card and scanning left running,
		// while r_Icon hides and the tutorial Image shows; losing it hides the model and brings
		// r_Icon back.
		Track("Card_T-Rex");
		Engine.Run(1.6f);
		Assert.True(Model("T-Rex").enabled);
		Assert.Empty(ShownCards());
		Assert.True(Tracker.IsActive);
		Assert.Null(Find("r_Icon"));
		Assert.True(Find("Tutorial").GetComponent<Image>().enabled);
		Track("Card_T-Rex", false);
		Assert.False(Model("T-Rex").enabled);
		Assert.NotNull(Find("r_Icon"));
	}

	[Fact]
	public void WhileACardIsShownScanningIsPausedAndAnotherCardStaysLockedUntilTheTap()
	{
		Boot();
		LoadAR(MenuLoadType.Dinosaurs, false);
		Track("Card_T-Rex", false);
		// Brontosaurus is tracked at 0 s and Triceratops at 0.5 s; by 1.6 s Brontosaurus is
		// unlocked and scanning is paused.
		Track("Card_Brontosaurus");
		Engine.Run(0.5f);
		Track("Card_Triceratops");
		Engine.Run(1.1f);
		Assert.True(D("Brontosaurus").IsUnlocked);
		// Scanning is paused, so SetStatus drops this TRACKED and the T-Rex model stays off even
		// after the tap resumes scanning.
		Track("Card_T-Rex");
		Engine.Run(0.6f);
		// At 2.2 s Triceratops has been tracked for 1.7 s, past 1.5, yet stays locked while the
		// card is shown.
		Assert.False(D("Triceratops").IsUnlocked);
		Assert.Single(ShownCards());
		Assert.False(Model("T-Rex").enabled);

		Engine.Run(0.2f);
		// At 2.4 s, after the 2.3 s at which the unlock test sees the card at full width.
		Click(ShownCards()[0].gameObject);
		Assert.True(Tracker.IsActive);
		Assert.True(Find("r_CardWegdraaien").GetComponent<AudioSource>().isPlaying);
		Engine.Run(0.5f);
		Assert.Empty(ShownCards());
		// Its TRACKED status from before the pause does not turn into an unlock once scanning
		// resumes.
		Assert.False(D("Triceratops").IsUnlocked);
		Assert.False(Model("T-Rex").enabled);
	}

	[Fact]
	public void TrackingLostBeforeASecondAndAHalfCancelsTheUnlock()
	{
		Boot();
		LoadAR(MenuLoadType.Dinosaurs, false);
		Track("Card_Brontosaurus");
		Engine.Run(1f);
		Track("Card_Brontosaurus", false);
		Engine.Run(0.2f);
		Assert.Equal(Vector3.one, Find("ARTarget").transform.localScale);
		// DETECTED counts as found and restarts the count from zero: had the earlier 1 s carried
		// over, the unlock would show at 2.2 s, but it comes only between 2.2 and 2.8 s.
		Card("Card_Brontosaurus").SetStatus(TrackableBehaviour.Status.DETECTED);
		Engine.Run(1f);
		Assert.False(D("Brontosaurus").IsUnlocked);
		Assert.Empty(ShownCards());
		Engine.Run(0.6f);
		Assert.True(D("Brontosaurus").IsUnlocked);
	}

	[Fact]
	public void AfterTheTransitionTheTargetBordersAndButtonsComeInAndLeavingSlidesTheButtonsOut()
	{
		Boot();
		bool loaded = false;
		Signal<FinishLoadSceneSignal>().AddOnce(d => loaded = true);
		// SceneLoadType.AR goes through the full transition, unlike LoadAR; while it runs the
		// buttons wait at y -120 and the target's icon and borders are hidden.
		Signal<LoadARSceneSignal>().Dispatch(new TransitionData(null, MenuLoadType.Dinosaurs, SceneLoadType.AR, false));
		Assert.True(Engine.RunUntil(() => loaded));
		var buttons = ButtonNames.Select(n => (RectTransform)Find(n).transform).ToArray();
		Assert.All(buttons, b => Assert.Equal(-120f, b.anchoredPosition.y, 3));
		Assert.Null(Find("r_Icon"));
		Assert.Null(Find("Border"));

		bool initialized = false;
		Signal<FinishTransitionOutSignal>().AddOnce(() => initialized = true);
		Assert.True(Engine.RunUntil(() => initialized));
		// Two seconds after FinishTransitionOutSignal the buttons have reached y 40 and the
		// borders are back.
		Engine.Run(2f);
		Assert.All(buttons, b => Assert.Equal(40f, b.anchoredPosition.y, 3));
		Assert.NotNull(Find("r_Icon"));
		var borders = Find("ARTarget").transform.Cast<Transform>().Where(t => t.name == "Border").ToArray();
		Assert.All(borders, b => Assert.True(b.gameObject.activeSelf));
		Assert.Equal(new Vector3(300, 0, 0), borders[0].localPosition);
		Assert.Equal(0.75f, borders[0].GetComponent<Image>().color.a, 3);

		Signal<LoadMenuSceneSignal>().Dispatch(new TransitionData(MenuLoadType.Dinosaurs, SceneLoadType.ToMenu2DNormal, false));
		// Leaving slides the buttons back to -120 within 0.6 s, past the 0.5 s duration BuildAR
		// gives ButtonOutAnimation.
		Engine.Run(0.6f);
		Assert.All(buttons, b => Assert.Equal(-120f, b.anchoredPosition.y, 3));
	}

	[Fact]
	public void AFoundHamsterCardSpawnsTheChosenHamsterAndThePortraitsSwap()
	{
		Boot();
		LoadAR(MenuLoadType.Hamsters, false);
		GameObject tutorial = Find("HamsterTutorial");
		Engine.Run(1f);
		Assert.Equal(1f, tutorial.GetComponentInChildren<CanvasGroup>().alpha, 3);
		// The tutorial has faded in within a second; a tap dismisses it, and 1.1 s later it is
		// inactive and the selector is shown.
		Tap();
		Engine.Run(1.1f);
		Assert.False(tutorial.activeSelf);
		Assert.Equal(1f, Find("Selector").GetComponentInChildren<CanvasGroup>().alpha, 3);

		Transform card = Find("HamsterCard").transform;
		Track("HamsterCard");
		// At 1.6 s after tracking the scan hint is gone, and by 2.1 s a single Hamster0 instance
		// hangs under the card at scale 1.5.
		Engine.Run(1.6f);
		Assert.Null(Find("ScanHint"));
		Engine.Run(0.5f);
		Transform hamster = Assert.Single(card.Cast<Transform>());
		Assert.Equal("Hamster0(Clone)", hamster.name);
		Assert.Equal(1.5f, hamster.localScale.x, 3);

		var portraits = Enumerable.Range(0, 3).Select(i => (RectTransform)Find("Portrait" + i).transform).ToArray();
		// Tapping Portrait0 and then Portrait2 leaves only Hamster2 under the card with the two
		// portraits' places swapped; tapping Portrait0 swaps them back.
		Click(portraits[0].gameObject);
		Click(portraits[2].gameObject);
		Engine.Run(0.6f);
		Assert.Equal("Hamster2(Clone)", Assert.Single(card.Cast<Transform>()).name);
		Assert.Equal(Vector2.zero, portraits[2].anchoredPosition);
		Assert.Equal(new Vector2(0, -400), portraits[0].anchoredPosition);
		Click(portraits[0].gameObject);
		Engine.Run(0.6f);
		Assert.Equal("Hamster0(Clone)", Assert.Single(card.Cast<Transform>()).name);
		Assert.Equal(Vector2.zero, portraits[0].anchoredPosition);
		Assert.Equal(new Vector2(0, -400), portraits[2].anchoredPosition);

		Animator animator = card.GetComponentInChildren<Animator>();
		Assert.True(Engine.RunUntil(() => animator.GetBool("Talking"), 60 * 13));
		Assert.True(card.GetComponentInChildren<AudioSource>().isPlaying);

		// Losing the card shows the scan hint at once, removes the hamster within 0.6 s and leaves
		// every selector button non-interactable.
		Track("HamsterCard", false);
		Assert.NotNull(Find("ScanHint"));
		Engine.Run(0.6f);
		Assert.Empty(card.Cast<Transform>());
		Assert.All(Find("Selector").GetComponentsInChildren<Button>(), b => Assert.False(b.interactable));
	}

	[Fact]
	public void HidingAndShowingTheSelectorAgainBringsTheScanHintBackToItsPlace()
	{
		Boot();
		LoadAR(MenuLoadType.Hamsters, false);
		var hint = (RectTransform)Find("ScanHint").transform;
		var selector = Object.FindObjectOfType<HamsterSelector>();
		// The second round checks that after HideUI and ShowUI(false) the hint is again at (0, 0)
		// 3.1 s after the show.
		for (int i = 0; i < 2; i++)
		{
			Engine.Run(3.1f);
			Assert.Equal(Vector2.zero, hint.anchoredPosition);
			selector.HideUI();
			Engine.Run(1.1f);
			selector.ShowUI(false);
		}
	}

	[Fact]
	public void FrontCameraGesturesDragPinchYawAndTwistTheHamster()
	{
		Boot();
		LoadAR(MenuLoadType.Hamsters, true);
		Transform poser = Find("Poser").transform;
		Camera cam = Find("ARCamFront").GetComponent<Camera>();
		Transform hamster = poser.Find("Hamster0(Clone)");
		// On the front camera the hamster starts at scale 0.1, the base for the pinch
		// expectations.
		Assert.Equal(0.1f, hamster.localScale.x, 3);

		EasyTouch.Raise(EasyTouch.EvtType.On_DragStart, new Gesture { position = new Vector2(960, 540) });
		EasyTouch.Raise(EasyTouch.EvtType.On_Drag, new Gesture { position = new Vector2(1060, 440) });
		Vector3 moved = cam.ScreenToWorldPoint(new Vector3(1060, 440, 5));
		// The drag puts the poser at the world point under (1060, 440) at depth 5, its z from
		// BuildAR; a drag to x 9000 and a later drag back to the start both leave it there.
		Assert.True(Vector3.Distance(moved, poser.position) < 1e-3f);
		EasyTouch.Raise(EasyTouch.EvtType.On_Drag, new Gesture { position = new Vector2(9000, 440) });
		Assert.True(Vector3.Distance(moved, poser.position) < 1e-3f);

		EasyTouch.Raise(EasyTouch.EvtType.On_PinchOut, new Gesture { deltaPinch = 30 });
		// The expected 0.1 × (1 + Time.deltaTime × 3) ties this pinch's growth to the frame time.
		Assert.Equal(0.1f * (1 + Time.deltaTime * 3), hamster.localScale.x, 4);
		EasyTouch.Raise(EasyTouch.EvtType.On_Drag2Fingers, new Gesture { deltaPosition = new Vector2(20, 0) });
		// A two-finger drag of 20 to the right yaws by -5 degrees; the twist of 30 then adds a
		// 30-degree roll, composed on the left of the yaw.
		AssertRotation(Quaternion.Euler(0, -5, 0), hamster);
		EasyTouch.Raise(EasyTouch.EvtType.On_Twist, new Gesture { twistAngle = 30 });
		AssertRotation(Quaternion.Euler(0, 0, 30) * Quaternion.Euler(0, -5, 0), hamster);
		EasyTouch.Raise(EasyTouch.EvtType.On_Drag, new Gesture { position = new Vector2(960, 540) });
		Assert.True(Vector3.Distance(moved, poser.position) < 1e-3f);
	}

	/// <summary>
	/// From 0.1, a large pinch out ends at 3 times (0.3), a large pinch in at 0.25 times (0.025),
	/// and a pinch in of 60 lands inside the limits at 0.9 times (0.09).
	/// </summary>
	[Theory]
	[InlineData(EasyTouch.EvtType.On_PinchOut, 3000f, 3f)]
	[InlineData(EasyTouch.EvtType.On_PinchIn, 1000f, 0.25f)]
	[InlineData(EasyTouch.EvtType.On_PinchIn, 60f, 0.9f)]
	public void PinchScalesWithinTheLimits(EasyTouch.EvtType pinch, float delta, float zoom)
	{
		Boot();
		LoadAR(MenuLoadType.Hamsters, true);
		Transform hamster = Find("Poser").transform.Find("Hamster0(Clone)");
		EasyTouch.Raise(pinch, new Gesture { deltaPinch = delta });
		Assert.Equal(0.1f * zoom, hamster.localScale.x, 4);
	}

	[Fact]
	public void ATapWalksTheHamsterWhichTalksOnArrivalWhileItsHeadAndEyesFollowTheCamera()
	{
		GameObject cam = Host.Make("Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 2, 6);
		cam.transform.LookAt(Vector3.zero);
		cam.SetActive(true);
		GameObject floor = Host.Make("Floor");
		// The floor's top face is at y 0.05, half its 0.1 height, where the tap target (0, 0.05,
		// 2) lies.
		floor.AddComponent<BoxCollider>().size = new Vector3(20, 0.1f, 20);
		floor.SetActive(true);
		GameObject hamsterCam = Host.Make("HamsterCam");
		hamsterCam.AddComponent<Camera>();
		hamsterCam.transform.position = new Vector3(3, 1, 6);
		hamsterCam.transform.LookAt(Vector3.zero);
		hamsterCam.SetActive(true);

		GameObject hamster = MakeHamster("Hamster");
		hamster.AddComponent<NavMeshAgent>().stoppingDistance = 0.1f;
		Transform shadow = Host.Make("Shadow", hamster.transform).transform;
		// LayerMask 1 selects only layer 0, Default.
		Set(hamster.AddComponent<HamsterARWalker>(), "hideObject", shadow, "raycastMask", (LayerMask)1);
		Transform neck = Host.Make("Neck", hamster.transform).transform;
		neck.localPosition = new Vector3(0, 0.5f, 0.2f);
		var eyes = new[] { -0.1f, 0.1f }.Select(x =>
		{
			Transform eye = Host.Make("Eye", neck).transform;
			eye.localPosition = new Vector3(x, 0.1f, 0.1f);
			return eye;
		}).ToArray();
		Set(hamster.AddComponent<HamsterHeadLookat>(), "neck", neck, "eyeLeft", eyes[0], "eyeRight", eyes[1]);
		hamster.SetActive(true);
		Engine.Frame();

		// The mouse goes to the screen point of (0, 0.05, 2) on the floor's top, so the tap aims
		// there.
		Engine.SetMousePosition(cam.GetComponent<Camera>().WorldToScreenPoint(new Vector3(0, 0.05f, 2)));
		Tap();
		Animator animator = hamster.GetComponent<Animator>();
		Assert.True(animator.GetBool("run"));
		Engine.Run(0.3f);
		Assert.Equal(Vector3.zero, shadow.localScale);
		// Arrival is checked against the NavMeshAgent's stopping distance of 0.1.
		Assert.True(Engine.RunUntil(() => !animator.GetBool("run"), 120));
		Assert.True(Vector3.Distance(new Vector3(0, 0.05f, 2), hamster.transform.position) <= 0.1f);
		// Talking starts between 1.9 and 2.1 s after arrival, and StopTalking is set a second
		// later, the length of a voice clip.
		Engine.Run(1.9f);
		Assert.False(animator.GetBool("Talking"));
		Engine.Run(0.2f);
		Assert.True(animator.GetBool("Talking"));
		AudioSource voice = hamster.GetComponent<AudioSource>();
		Assert.True(voice.isPlaying);
		Engine.Run(1f);
		Assert.True(animator.GetBool("StopTalking"));

		// The head camera goes away: the head and eyes turn to the main camera.
		hamsterCam.SetActive(false);
		Quaternion eyeRest = eyes[0].rotation, neckRest = neck.rotation;
		Func<Transform, Vector3, float> offLook = (t, offset) =>
			Quaternion.Angle(Quaternion.LookRotation(cam.transform.position - t.position, hamster.transform.up) * Quaternion.Euler(offset), t.rotation);
		// Each transform must come within 0.5 degrees of looking at the main camera, with the
		// hamster's up as up, turned by its fixed Euler offset; both must also have moved more
		// than 10 degrees from rest.
		Assert.True(Engine.RunUntil(() => offLook(eyes[0], new Vector3(90, 0, 180)) < 0.5f && offLook(neck, new Vector3(180, 90, 30)) < 0.5f, 60 * 6));
		Assert.True(Quaternion.Angle(eyeRest, eyes[0].rotation) > 10);
		Assert.True(Quaternion.Angle(neckRest, neck.rotation) > 10);
	}

	[Fact]
	public void LookingAtItsTriggerObjectTheHamsterPlaysItsSpecialOnceSpecialTimerHasPassedSinceItTalked()
	{
		Host.Make("Camera").AddComponent<Camera>().gameObject.SetActive(true);
		Transform toy = Host.Make("Toy").transform;
		// A camera at the origin looks along +z by default, so the toy at z 5 is straight ahead.
		toy.position = new Vector3(0, 0, 5);
		GameObject hamster = MakeHamster("Hamster");
		Set(hamster.GetComponent<HamsterTalk>(), "TriggerObject", toy, "specialTimer", 3f, "Triggers", new List<string> { "jump" });
		hamster.SetActive(true);
		Animator animator = hamster.GetComponent<Animator>();

		// With specialTimer 3, the special has not played at 2.8 s and has at 3.1 s.
		Engine.Run(2.8f);
		Assert.False(animator.GetBool("jump"));
		Engine.Run(0.3f);
		Assert.True(animator.GetBool("jump") && hamster.GetComponent<AudioSource>().isPlaying);
		animator.SetBool("jump", false);
		// The second-long voice line, then specialTimer again.
		Engine.Run(3.6f);
		// One second of voice plus 3 s gives 4 s: not yet due at 3.6 s, due by 4.0 s.
		Assert.False(animator.GetBool("jump"));
		Engine.Run(0.4f);
		Assert.True(animator.GetBool("jump"));
	}
}
