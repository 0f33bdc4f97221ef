/*
 * Exercises the scene-transition flow on the test engine. Each test boots the host, sends a load
 * signal taken from the first context's injection binder, and steps frames until a signal fires or
 * a condition holds. It then checks the active scene, overlay, music volume, input and frame-rate
 * state. Listeners on the FinishTransitionIn and FinishTransitionOut signals take snapshots at the
 * moment the screen is covered and uncovered. The sceneLoaded handlers add sound, input or a
 * VRMenuView into the newly loaded scene. Safari menus are assembled by BuildMenu and Popup, which
 * set private fields directly so the views' buttons and popups exist without a prefab.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalreto.Application;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class AppFlowTests : EngineTest
{
	[Fact]
	public void BootMakesOneSharedContextAndCapsTheFrameRate()
	{
		Host.Boot();

		// Boot must leave the Start scene active, the 40 frame cap set, and an ApplicationContext
		// as the first context.
		Assert.Equal("Start", SceneManager.GetActiveScene().name);
		Assert.Equal(40, Application.targetFrameRate);
		Assert.IsType<ApplicationContext>(Context.firstContext);
		// The menu context of the start scene sees the application's signals as the same instances.
		var transitionMediator = Object.FindObjectOfType<TransitionMediator>();
		// The signal instance bound in the first context and the one injected into the start
		// scene's TransitionMediator must be the same object, so a dispatch from either side
		// reaches the other side's listeners.
		Assert.Same(Context.firstContext.injectionBinder.GetInstance<LoadSceneSignal>(), transitionMediator.LoadSceneSignal);

		// A second ApplicationRoot added after boot must be gone after one frame. Assert.Single
		// fails on zero roots as well as on two.
		Host.Make("SecondRoot").AddComponent<ApplicationRoot>().gameObject.SetActive(true);
		Engine.Frame();
		Assert.Single(Object.FindObjectsOfType<ApplicationRoot>());
	}

	[Theory]
	[InlineData(SceneLoadType.ToSafariVR, MenuLoadType.Dinosaurs, "SafariTriceratops")]
	[InlineData(SceneLoadType.ToMenuVRNormal, MenuLoadType.Hamsters, "MenuVR")]
	[InlineData(SceneLoadType.ToMenu2DNormal, MenuLoadType.Dinosaurs, "Menu2D")]
	[InlineData(SceneLoadType.ToMenu2DNormal, MenuLoadType.Hamsters, "MenuHamsters")]
	[InlineData(SceneLoadType.ARNoDalrarix, MenuLoadType.Dinosaurs, "ARDinos")]
	[InlineData(SceneLoadType.ARNoDalrarix, MenuLoadType.Hamsters, "ARHamsters")]
	public void LoadSignalCoversTheScreenLoadsTheSceneAndUncoversIt(SceneLoadType loadType, MenuLoadType menu, string scene)
	{
		Host.Boot();
		// The starting scene's music at volume 1 and its enabled input give the covered snapshot
		// something to change. That snapshot expects volume 0, the raycaster off and the gaze
		// locked.
		var (music, raycaster, gaze) = AddSoundAndInput();
		AudioSource newMusic = null; GraphicRaycaster newRaycaster = null; GazeCaster newGaze = null;
		// Every scene loaded from here on gets its own Ui object at volume 0.2. Because the
		// uncovered snapshot expects volume 1, the transition must raise the new scene's music to
		// full while its input is still blocked.
		SceneManager.sceneLoaded += (s, m) => (newMusic, newRaycaster, newGaze) = AddSoundAndInput(0.2f);
		string covered = null, uncovered = null;
		// The active scene is still Start while the screen is covered. The overlay canvas is fully
		// opaque, and its Hamsters child is active only for the Hamsters menu. Example:
		// ToMenu2DNormal with Hamsters gives "Start,1,0,False,True,True".
		Get<FinishTransitionInSignal>().AddListener(() => covered = string.Join(",", SceneManager.GetActiveScene().name,
			Overlay().GetComponentInChildren<CanvasGroup>().alpha, music.volume, raycaster.enabled, gaze.Locked,
			Overlay().transform.Find("Hamsters").gameObject.activeSelf));
		Get<FinishTransitionOutSignal>().AddListener(() => uncovered = string.Join(",", SceneManager.GetActiveScene().name,
			newMusic.volume, newRaycaster.enabled, newGaze.Locked));

		// Load chooses the signal from the load type's name. So ARNoDalrarix goes through
		// LoadARSceneSignal, and ToSafariVR goes through LoadDinoSafariSceneSignal.
		Load(new TransitionData(DinoNamed("Triceratops"), menu, loadType, false));

		Assert.True(Engine.RunUntil(() => uncovered != null));
		Assert.Equal(string.Join(",", "Start", 1, 0, false, true, menu == MenuLoadType.Hamsters), covered);
		// Example for ToMenu2DNormal with Hamsters: "MenuHamsters,1,False,True". Input is still
		// blocked when the out-transition finishes.
		Assert.Equal(string.Join(",", scene, 1, false, true), uncovered);
		// Input in the new scene comes back only after the overlay object has been destroyed.
		Assert.True(Engine.RunUntil(() => Overlay() == null));
		Assert.True(newRaycaster.enabled);
		Assert.False(newGaze.Locked);
	}

	[Theory]
	[InlineData(SceneLoadType.AR, 25)]
	[InlineData(SceneLoadType.ARNoDalrarix, 25)]
	[InlineData(SceneLoadType.ToMenu2DNormal, 40)]
	[InlineData(SceneLoadType.ToMenu2DTutorial, 40)]
	[InlineData(SceneLoadType.ToMenuVRNormal, 60)]
	[InlineData(SceneLoadType.ToMenuVRTutorial, 60)]
	[InlineData(SceneLoadType.ToSafari360, 40)]
	[InlineData(SceneLoadType.ToSafari360Tutorial, 40)]
	[InlineData(SceneLoadType.ToSafariVR, 60)]
	[InlineData(SceneLoadType.ToSafariVRTutorial, 60)]
	public void FinishedLoadCapsTheFrameRatePerLoadType(SceneLoadType loadType, int cap)
	{
		Host.Boot();
		// The cap is cleared to -1 first, so the asserted value comes from the finished load and
		// not from the 40 set at boot. Example: AR and ARNoDalrarix end at 25, and the VR menus
		// and safaris end at 60.
		Application.targetFrameRate = -1;
		bool loaded = false;
		Get<FinishLoadSceneSignal>().AddListener(d => loaded = true);

		Load(new TransitionData(DinoNamed("T-Rex"), loadType));

		Assert.True(Engine.RunUntil(() => loaded));
		Assert.Equal(cap, Application.targetFrameRate);
	}

	[Theory]
	[InlineData(SceneLoadType.ToSafariVRTutorial, "Plaats je telefoon in de VR-bril", "tutorial_vr.mp4", "6", "2D", "VR")]
	[InlineData(SceneLoadType.ToMenu2DTutorial, "Haal je telefoon\nuit de VR-bril", null, "6", "VR", "2D")]
	[InlineData(SceneLoadType.AR, "Verzamel en scan alle speciale dinoplaatjes", "tutorial_ar.mp4", null, "2D", "2D")]
	[InlineData(SceneLoadType.ToMenuVRNormal, null, null, null, null, "VR")]
	public void TutorialLoadTypesShowTheirTutorialWhileCovered(SceneLoadType loadType, string text, string video, string countdown, string tutorialCams, string finalCams)
	{
		Host.Boot();
		bool covered = false, loading = false;
		Get<FinishTransitionInSignal>().AddListener(() => covered = true);
		// covered and loading are compared on every polled frame. The scene load therefore has to
		// start on the same frame the screen becomes fully covered, never earlier and never later.
		Get<LoadSceneSignal>().AddListener((op, d) => loading = true);
		string shownText = null, shownVideo = null, shownCountdown = null, camsAtText = null;
		Load(new TransitionData(DinoNamed("T-Rex"), loadType));

		// RunUntil's limit is raised to 60 * 30 here, because the tutorial plays out while the
		// screen is covered.
		Assert.True(Engine.RunUntil(() =>
		{
			Transform overlay = Overlay().transform;
			Text shown = overlay.Find("TutorialText").GetComponent<Text>();
			// Each value is kept from the first frame it appears, so later changes do not
			// overwrite it. The cameras are read when the tutorial text first shows, and again
			// once covering has finished.
			if (shownText == null && shown.gameObject.activeSelf) { shownText = shown.text; camsAtText = Cams(); }
			Transform player = overlay.Find("MediaPlayer");
			if (shownVideo == null && player != null && player.gameObject.activeSelf) shownVideo = player.GetComponent<MediaPlayerCtrl>().m_strFileName;
			Text count = overlay.Find("Countdown").GetComponent<Text>();
			// The countdown counts only once its text is non-empty, which records its first shown
			// number.
			if (shownCountdown == null && count.gameObject.activeSelf && count.text != "") shownCountdown = count.text;
			Assert.Equal(covered, loading);
			return covered;
		}, 60 * 30));

		// ToMenuVRNormal has no tutorial, so text, video, countdown and tutorial cameras all stay
		// null, and only the final cameras, VR, are checked.
		Assert.Equal(new[] { text, video, countdown, tutorialCams, finalCams }, new[] { shownText, shownVideo, shownCountdown, camsAtText, Cams() });
	}

	[Theory]
	[InlineData(SceneLoadType.ToSafariVR, CameraMode.CamVR, "r_VR")]
	[InlineData(SceneLoadType.ToSafari360Tutorial, CameraMode.Cam360, "r_360")]
	public void SafariStartsWithTheDinoOfItsSceneAndTheCameraOfTheLoadType(SceneLoadType loadType, CameraMode mode, string keptMenu)
	{
		Dino dino = DinoNamed("Triceratops");

		VRMenuView view = LoadSafari(dino, loadType);

		Assert.Equal(dino.EnviromentScene, SceneManager.GetActiveScene().name);
		Assert.Same(dino, view.Dino);
		Assert.Equal(mode, Object.FindObjectOfType<TALROVANCamRig>().GetCameraMode());
		// Exactly one of the two menu roots stays active. ToSafariVR keeps r_VR, and the 360
		// tutorial keeps r_360.
		Assert.Equal(new[] { keptMenu }, new[] { "r_VR", "r_360" }.Where(n => view.transform.Find(n).gameObject.activeSelf));
	}

	[Theory]
	[InlineData(SceneLoadType.ToSafari360, "Menu", nameof(LoadMenuSceneSignal), SceneLoadType.ToMenu2DNormal)]
	[InlineData(SceneLoadType.ToSafari360, "BackToVR", nameof(LoadDinoSafariSceneSignal), SceneLoadType.ToSafariVRTutorial)]
	[InlineData(SceneLoadType.ToSafariVR, "Switchto360", nameof(LoadDinoSafariSceneSignal), SceneLoadType.ToSafari360Tutorial)]
	[InlineData(SceneLoadType.ToSafariVR, "VRMenuButton", nameof(LoadVRMenuSceneSignal), SceneLoadType.ToMenuVRNormal)]
	[InlineData(SceneLoadType.ToSafariVR, "Overlay", nameof(LoadDinoSafariSceneSignal), SceneLoadType.ToSafari360)]
	public void SafariMenuSendsTheViewerOnward(SceneLoadType safari, string control, string signal, SceneLoadType loadType)
	{
		Dino dino = DinoNamed("Brontosaurus");
		// A gyroscope, a 1920-wide screen and a score of 30 pass the back-to-VR checks, so
		// BackToVR here loads directly without showing a popup.
		SetDevice(true, 1920, 30);
		VRMenuView view = LoadSafari(dino, safari);
		// Recording starts after LoadSafari, so the safari load itself is not among the recorded
		// loads.
		var loads = RecordLoads();

		// The Overlay case presses and releases the mouse near the bottom centre of the screen, on
		// separate frames, to reach the TALROVANOverlayUI that BuildMenu put on the camera rig.
		if (control == "Overlay")
		{
			Engine.SetMousePosition(new Vector3(Screen.width / 2, 5));
			Engine.PressMouse(0);
			Engine.Frame();
			Engine.ReleaseMouse(0);
			Engine.Frame();
		}
		else if (view.transform.Find("r_VR/" + control) is Transform gazed)
		{
			// Controls under r_VR are GazeListeners. Taking focus and running 1.1 s lets the gaze
			// dwell complete. Anything else is a Button under r_360, which is clicked directly.
			gazed.GetComponent<GazeListener>().TakeFocus();
			Engine.Run(1.1f);
		}
		else Click(view.transform.Find("r_360/" + control));

		// Exactly one load must be sent, through the expected signal, with the expected load type
		// and the same dino the safari was loaded with.
		Assert.Equal(new[] { (signal, loadType, dino) }, loads);
	}

	[Theory]
	[InlineData(false, 800, 10, "NoGyroscoop")]
	[InlineData(true, 800, 10, "SmallDevice")]
	[InlineData(true, 1920, 10, "BadPerformance")]
	public void BackToVRShowsThePopupOfTheFirstFailedCheck(bool gyroscope, int screenWidth, float score, string popup)
	{
		// Each case fails one more check than the case after it, so only the first failing check
		// may show its popup. No gyroscope wins even on a small, slow device, and a small screen
		// wins over a low score.
		SetDevice(gyroscope, screenWidth, score);
		VRMenuView view = LoadSafari(DinoNamed("Brontosaurus"), SceneLoadType.ToSafari360);
		var loads = RecordLoads();
		Transform back = view.transform.Find("r_360/BackToVR");
		Func<string[]> shown = () => new[] { "NoGyroscoop", "SmallDevice", "BadPerformance" }.Where(n => view.transform.Find("r_360/" + n).gameObject.activeSelf).ToArray();

		Click(back);
		Engine.Run(0.5f);
		Assert.Equal(new[] { popup }, shown());
		// Back closes the popup and loads nothing.
		Click(view.transform.Find("r_360/" + popup + "/Back"));
		Engine.Run(0.5f);
		Assert.Empty(shown());
		Assert.Empty(loads);

		Transform proceed = view.transform.Find("r_360/" + popup + "/Continue");
		// Popup gives a Continue button only to BadPerformancePopupView instances, which here
		// means SmallDevice and BadPerformance, so the NoGyroscoop case ends here.
		if (proceed == null) return;
		Click(back);
		Engine.Run(0.5f);
		Click(proceed);
		Engine.Run(0.5f);
		Assert.Empty(shown());
		Assert.NotEmpty(loads);
		// Continue proceeds to the VR tutorial safari even though the check failed.
		Assert.All(loads, l => Assert.Equal(SceneLoadType.ToSafariVRTutorial, l.Item2));
	}

	[Fact]
	public void SafariLoadWithoutADinoCoversTheScreenAndStaysThere()
	{
		Host.Boot();
		var (_, raycaster, _) = AddSoundAndInput();
		bool covered = false, loaded = false;
		Get<FinishTransitionInSignal>().AddListener(() => covered = true);
		Get<FinishLoadSceneSignal>().AddListener(d => loaded = true);

		// This TransitionData carries no dino. After 20 s the screen is covered but no scene has
		// finished loading, so Start stays active with the overlay and blocked input.
		Get<LoadDinoSafariSceneSignal>().Dispatch(new TransitionData(MenuLoadType.Dinosaurs, SceneLoadType.ToSafariVR, false));
		Engine.Run(20f);

		Assert.True(covered);
		Assert.False(loaded);
		Assert.Equal("Start", SceneManager.GetActiveScene().name);
		Assert.NotNull(Overlay());
		Assert.False(raycaster.enabled);
	}

	[Fact]
	public void MissingTransitionPrefabIsLoggedAndNothingHappens()
	{
		Host.Boot();
		var (music, raycaster, _) = AddSoundAndInput();
		// The TransitionView is pointed at a prefab path that does not exist. Console output is
		// captured to read the log and is restored in finally, even if the load throws.
		Engine.SetField(Object.FindObjectOfType<TransitionView>(), "transitionHandlerResourcePath", "Prefabs/Missing");
		var log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			Load(new TransitionData(MenuLoadType.Dinosaurs, SceneLoadType.ToMenu2DNormal, false));
			Engine.Run(10f);
		}
		finally { Console.SetOut(console); }

		Assert.Contains("Prefab could not be loaded at: Prefabs/Missing", log.ToString());
		Assert.Null(Overlay());
		// Nothing is changed: no overlay, the same scene, full music volume and enabled input.
		Assert.Equal("Start", SceneManager.GetActiveScene().name);
		Assert.Equal(1, music.volume);
		Assert.True(raycaster.enabled);
	}

	/// <summary>
	/// Resolves from the first context, so Boot must have run before this is called.
	/// </summary>
	static T Get<T>() => Context.firstContext.injectionBinder.GetInstance<T>();

	/// <summary>
	/// Searches every Dino under Resources. First throws if no dino has that name.
	/// </summary>
	static Dino DinoNamed(string name) => Resources.LoadAll<Dino>(string.Empty).First(d => d.Name == name);

	static SafariCrossSceneTransition Overlay() => Object.FindObjectOfType<SafariCrossSceneTransition>();

	static string Cams()
	{
		Transform overlay = Overlay().transform;
		// Cam2D is checked before CamLeft. When neither is active the result is "none".
		return overlay.Find("Cam2D").gameObject.activeSelf ? "2D" : overlay.Find("CamLeft").gameObject.activeSelf ? "VR" : "none";
	}

	static void Click(Transform button) => button.GetComponent<Button>().onClick.Invoke();

	/// <summary>Dispatches the load signal a view would send for this load type.</summary>
	static void Load(TransitionData data)
	{
		// Any load type whose name does not start with AR, ToMenu2D or ToMenuVR goes through the
		// safari signal, for example ToSafari360Tutorial.
		string type = data.LoadType.ToString();
		if (type.StartsWith("AR")) Get<LoadARSceneSignal>().Dispatch(data);
		else if (type.StartsWith("ToMenu2D")) Get<LoadMenuSceneSignal>().Dispatch(data);
		else if (type.StartsWith("ToMenuVR")) Get<LoadVRMenuSceneSignal>().Dispatch(data);
		else Get<LoadDinoSafariSceneSignal>().Dispatch(data);
	}

	static (AudioSource, GraphicRaycaster, GazeCaster) AddSoundAndInput(float volume = 1)
	{
		GameObject go = Host.Make("Ui");
		var music = go.AddComponent<AudioSource>();
		music.volume = volume;
		var result = (music, go.AddComponent<GraphicRaycaster>(), go.AddComponent<GazeCaster>());
		// The components are added before the object is activated at the end.
		go.SetActive(true);
		return result;
	}

	static List<(string, SceneLoadType, Dino)> RecordLoads()
	{
		// Entries are (signal name, load type, dino), in dispatch order, for the three signals the
		// safari menu can send.
		var loads = new List<(string, SceneLoadType, Dino)>();
		Get<LoadMenuSceneSignal>().AddListener(d => loads.Add((nameof(LoadMenuSceneSignal), d.LoadType, d.Dino)));
		Get<LoadVRMenuSceneSignal>().AddListener(d => loads.Add((nameof(LoadVRMenuSceneSignal), d.LoadType, d.Dino)));
		Get<LoadDinoSafariSceneSignal>().AddListener(d => loads.Add((nameof(LoadDinoSafariSceneSignal), d.LoadType, d.Dino)));
		return loads;
	}

	/// <summary>The device the back-to-VR checks read: gyroscope, native screen width at 400 dpi, stored benchmark score.</summary>
	static void SetDevice(bool gyroscope, int screenWidth, float score)
	{
		Engine.SetGyroscopeSupported(gyroscope);
		ScreenHelper.OverrideOrigionalScreenSizes(screenWidth, 1080, 400);
		PlayerPrefs.SetFloat("PerformanceBenchmark_AVFPS", score);
		PlayerPrefs.SetInt("PerformanceBenchmark_RunCount", 3);
		Host.Make("Benchmark").AddComponent<PerformanceBenchmark>().gameObject.SetActive(true);
		// One frame is run with a PerformanceBenchmark present, after the stored score and run
		// count have been written.
		Engine.Frame();
	}

	/// <summary>Boots, loads the dino's safari with a VRMenuView and overlay UI added to it, and runs until the overlay is gone.</summary>
	static VRMenuView LoadSafari(Dino dino, SceneLoadType loadType)
	{
		// Boots only when no context exists yet, so calling this after a test has already booted
		// does not boot twice.
		if (Context.firstContext == null) Host.Boot();
		VRMenuView view = null;
		// The handler stays attached, so every scene loaded afterwards also gets a menu built in
		// its DinoVRRoot, and view holds the last one built.
		SceneManager.sceneLoaded += (s, m) => view = BuildMenu(Object.FindObjectOfType<DinoVRRoot>().transform);
		bool done = false;
		Get<FinishTransitionOutSignal>().AddListener(() => done = true);
		Get<LoadDinoSafariSceneSignal>().Dispatch(new TransitionData(dino, loadType));
		// Waits for both the out-transition signal and the overlay's destruction, so input is live
		// when the test continues.
		Assert.True(Engine.RunUntil(() => done && Overlay() == null));
		return view;
	}

	static VRMenuView BuildMenu(Transform root)
	{
		// The overlay UI sits on the safari's TALROVANCamRig and gets a 64 by 64 icon texture.
		var overlayUI = root.GetComponentInChildren<TALROVANCamRig>().gameObject.AddComponent<TALROVANOverlayUI>();
		Engine.SetField(overlayUI, "buttonIcon", new Texture2D(64, 64));

		GameObject go = Host.Make("VRMenu");
		go.transform.SetParent(root, false);
		var view = go.AddComponent<VRMenuView>();
		// r_VR holds the gaze buttons, and r_360 holds a Canvas with the flat buttons and popups.
		// Their names match the paths the tests look up with Find.
		Transform vr = Host.Make("r_VR", go.transform).transform;
		Transform flat = Host.Make("r_360", go.transform).transform;
		flat.gameObject.AddComponent<Canvas>();
		Engine.SetField(view, "VRMenuButton", Host.Make("VRMenuButton", vr).AddComponent<GazeListener>());
		Engine.SetField(view, "Switchto360Button", Host.Make("Switchto360", vr).AddComponent<GazeListener>());
		Engine.SetField(view, "BackToVRButton", Host.Make("BackToVR", flat).AddComponent<Button>());
		Engine.SetField(view, "MenuButton", Host.Make("Menu", flat).AddComponent<Button>());
		Engine.SetField(view, "noGyroscoopPopup", Popup<NoGyroscoopPopupView>(flat, "NoGyroscoop"));
		// SmallDevice is built as a BadPerformancePopupView, which gives it a Continue button.
		Engine.SetField(view, "smallDevicePopup", Popup<BadPerformancePopupView>(flat, "SmallDevice"));
		Engine.SetField(view, "badPerformancePopup", Popup<BadPerformancePopupView>(flat, "BadPerformance"));
		go.SetActive(true);
		return view;
	}

	static T Popup<T>(Transform parent, string name) where T : AbstractPopupView
	{
		GameObject go = Host.Make(name, parent);
		// The object is deactivated before the popup component is added, so every popup starts
		// hidden.
		go.SetActive(false);
		var popup = go.AddComponent<T>();
		Engine.SetField(popup, "content", Host.Make("Content", go.transform));
		Engine.SetField(popup, "backButton", Host.Make("Back", go.transform).AddComponent<Button>());
		if (popup is BadPerformancePopupView)
			Engine.SetField(popup, "continueButton", Host.Make("Continue", go.transform).AddComponent<Button>());
		return popup;
	}
}
