/*
 * Tests for the intro flow, the performance benchmark, menu wiring, the debug card unlocker, build
 * details, app settings and multi-tap scene loading, all driven through the simulated Engine.
 * Helpers build the object hierarchies each component expects and inject its private fields with
 * Engine.SetField. Tests then advance time with Engine.Frame, Run or RunUntil and assert on
 * components, PlayerPrefs and the active scene. They rely on EngineTest's constructor for fresh
 * prefs and session statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuAndToolsTests : EngineTest
{
	/// <summary>
	/// Registered as the scenery prefab's path by MakeBenchmark and written into the benchmark's
	/// performanceSceneryPrefabPath, so the benchmark instantiates that prefab.
	/// </summary>
	const string SceneryPath = "Benchmark/PerformanceScenery";

	/// <summary>Stands for the render cost of the benchmark's last camera and notes what each render showed.</summary>
	class RenderProbe : MonoBehaviour
	{
		/// <summary>
		/// One entry per active SubScene per render, such as "SubScene_Forest@90": the subscene
		/// name, then the camera parent's Y rotation rounded to a whole degree.
		/// </summary>
		public readonly List<string> renders = new List<string>();

		void OnPreRender()
		{
			// Finds the instantiated scenery under the root; a render on a frame whose frameCount
			// is not a multiple of 3 gets " off-interval" appended, so the exact-list assertion
			// fails if rendering happens outside that interval.
			foreach (Transform s in transform.root.Find("PerformanceScenery(Clone)"))
				if (s.gameObject.activeSelf && s.name.StartsWith("SubScene"))
					renders.Add(s.name + "@" + Mathf.RoundToInt(transform.parent.eulerAngles.y) + (Time.frameCount % 3 == 0 ? "" : " off-interval"));
			// Gives each render a measurable cost of at least 2 ms, capping the measured rate near
			// 500 FPS.
			Thread.Sleep(2);
		}
	}

	/// <summary>
	/// Scene build indices follow the order of names; the extra frame lets the load finish before
	/// the test creates its objects.
	/// </summary>
	static void LoadScenes(int index, params string[] names)
	{
		Engine.SetScenes(names);
		SceneManager.LoadScene(index);
		Engine.Frame();
	}

	/// <summary>
	/// The prefab has two SubScene children plus Ground, which the probe ignores because its name
	/// lacks the SubScene prefix; callers activate the benchmark themselves.
	/// </summary>
	static PerformanceBenchmark MakeBenchmark(int framesPerSubScene = 15, bool debugMode = false)
	{
		GameObject scenery = Host.Make("PerformanceScenery");
		Host.Make("SubScene_Forest", scenery.transform);
		Host.Make("SubScene_Herd", scenery.transform);
		Host.Make("Ground", scenery.transform);
		Engine.Prefab(scenery, SceneryPath);

		GameObject root = Host.Make("PerformanceBenchmark");
		var bench = root.AddComponent<PerformanceBenchmark>();
		Engine.SetField(bench, "performanceSceneryPrefabPath", SceneryPath);
		Engine.SetField(bench, "renderFramesPerSubScene", framesPerSubScene);
		Engine.SetField(bench, "debugMode", debugMode);
		Transform cams = Host.Make("Cameras", root.transform).transform;
		Host.Make("LeftEye", cams).AddComponent<Camera>();
		// Only RightEye carries the probe, so each render is logged once, with the Cameras
		// transform as the rotating parent.
		Host.Make("RightEye", cams).AddComponent<Camera>().gameObject.AddComponent<RenderProbe>();
		return bench;
	}

	/// <summary>
	/// Seeds the two keys the benchmark reads, standing for earlier runs and their stored score.
	/// </summary>
	static void StoreBenchmark(int runs, float fps)
	{
		PlayerPrefs.SetInt("PerformanceBenchmark_RunCount", runs);
		PlayerPrefs.SetFloat("PerformanceBenchmark_AVFPS", fps);
	}

	/// <summary>
	/// Holds handles to what IntroView is wired to; the view copies a source material's colour into
	/// button when a menu is chosen.
	/// </summary>
	class Intro
	{
		public IntroView view;
		public PerformanceBenchmark bench;
		public CanvasGroup splash, load, credits;
		public AudioSource ambience;
		public Material button = new Material(Shader.Find("Unlit/Color"));
	}

	/// <summary>The start scene's intro, its benchmark and its persistent load screen, woken.</summary>
	static Intro MakeIntro()
	{
		var intro = new Intro { bench = MakeBenchmark() };
		GameObject root = Host.Make("Intro");
		intro.view = root.AddComponent<IntroView>();
		intro.splash = Host.Make("Splash", root.transform).AddComponent<CanvasGroup>();
		intro.credits = Host.Make("Credits", root.transform).AddComponent<CanvasGroup>();
		intro.credits.gameObject.SetActive(false);
		intro.load = Host.Make("LoadScreen").AddComponent<CanvasGroup>();
		intro.ambience = Host.Make("Ambience", root.transform).AddComponent<AudioSource>();
		// 44100 * 60 samples at 44100 Hz is a 60-second mono clip, long enough to keep playing
		// throughout the test.
		intro.ambience.clip = AudioClip.Create("ambience", 44100 * 60, 1, 44100, false);
		// 0.8 is the level the fade-in must reach: the test sees 0 at 0.9 s and 0.8 by 2.6 s.
		intro.ambience.volume = 0.8f;
		intro.ambience.playOnAwake = false;
		Engine.SetField(intro.view, "splashScreen", intro.splash);
		Engine.SetField(intro.view, "loadScreen", intro.load);
		Engine.SetField(intro.view, "creditsScreen", intro.credits);
		Engine.SetField(intro.view, "performanceBenchmark", intro.bench);
		Engine.SetField(intro.view, "buttonTargetMaterial", intro.button);
		// Green for dinos and yellow for hamsters let the test tell which source was copied onto
		// the button material.
		foreach (var source in new[] { ("sourceMaterialDinos", Color.green), ("sourceMaterialHamsters", Color.yellow) })
		{
			var m = new Material(Shader.Find("Unlit/Color"));
			m.SetColor("_Color", source.Item2);
			Engine.SetField(intro.view, source.Item1, m);
		}
		root.SetActive(true);
		intro.bench.gameObject.SetActive(true);
		return intro;
	}

	[Theory]
	[InlineData(false, "Menu2D")]
	[InlineData(true, "MenuHamsters")]
	public void IntroFadesTheSplashAfterTheBenchmarkAndLoadsTheChosenMenu(bool hamsters, string scene)
	{
		LoadScenes(0, "Start", "Menu2D", "MenuHamsters");
		Intro intro = MakeIntro();
		bool done = false;
		intro.bench.BenchmarkDoneSignal.AddListener(() => done = true);
		Assert.True(intro.splash.gameObject.activeSelf);
		Assert.False(intro.load.gameObject.activeSelf);

		// The ambience stays silent for the first 0.9 s, then fades up to its set volume and
		// plays.
		Engine.Run(0.9f);
		Assert.Equal(0f, intro.ambience.volume);
		Engine.Run(1.7f);
		Assert.Equal(0.8f, intro.ambience.volume, 3);
		Assert.True(intro.ambience.isPlaying);

		Assert.False(done);
		// The splash fade only starts after the benchmark finishes: 0.3 s later it is partly
		// transparent, and 1.0 s later it is deactivated.
		Assert.True(Engine.RunUntil(() => done));
		Engine.Run(0.3f);
		Assert.True(intro.splash.gameObject.activeSelf);
		Assert.InRange(intro.splash.alpha, 0.1f, 0.9f);
		Engine.Run(0.7f);
		Assert.False(intro.splash.gameObject.activeSelf);

		// The second ShowCredits at 0.45 s must not restart the fade: alpha is already past 0.5
		// and reaches 1 within 0.5 s more.
		intro.view.ShowCredits();
		Engine.Run(0.45f);
		intro.view.ShowCredits();
		Assert.InRange(intro.credits.alpha, 0.5f, 0.9f);
		Engine.Run(0.5f);
		Assert.Equal(1f, intro.credits.alpha);
		intro.view.HideCredits();
		Engine.Run(1f);
		Assert.False(intro.credits.gameObject.activeSelf);

		// The chosen button shows the load screen at once, yet the scene is still Start after 0.7
		// s while the ambience fades to 0.
		if (hamsters) intro.view.OnBtnHamsterApp();
		else intro.view.OnBtnDinoApp();
		Assert.Equal(hamsters ? Color.yellow : Color.green, intro.button.GetColor("_Color"));
		Assert.True(intro.load.gameObject.activeSelf);
		Engine.Run(0.7f);
		Assert.Equal(0f, intro.ambience.volume);
		Assert.Equal("Start", SceneManager.GetActiveScene().name);
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene, 30));
		// The view goes with the Start scene, but the load screen survives the load fully opaque
		// and is destroyed later.
		Assert.True(intro.view == null);
		Assert.True(intro.load != null && intro.load.alpha > 0.9f);
		Assert.True(Engine.RunUntil(() => intro.load == null, 70));
	}

	/// <summary>
	/// Three stored runs make the benchmark skip; the first visit hides the splash within one
	/// frame.
	/// </summary>
	[Fact]
	public void IntroSplashShowsOnlyOnTheFirstVisitAndASkippedBenchmarkHidesItAtOnce()
	{
		LoadScenes(0, "Start", "Menu2D");
		StoreBenchmark(3, 50f);
		Intro first = MakeIntro();
		Engine.Frame();
		Assert.False(first.splash.gameObject.activeSelf);

		// firstTimeThisSession is reset only when the test is constructed, so this second intro
		// counts as a repeat visit and starts with its splash hidden.
		SceneManager.LoadScene("Start");
		Engine.Frame();
		Intro second = MakeIntro();
		Assert.False(second.splash.gameObject.activeSelf);
	}

	/// <summary>
	/// With 4 frames per subscene the camera steps 360 / 4 = 90 degrees, giving 0, 90, 180, 270 for
	/// Forest, then the same for Herd.
	/// </summary>
	[Fact]
	public void BenchmarkRendersEachSubSceneFromRotatingAnglesAndStoresTheScore()
	{
		PerformanceBenchmark bench = MakeBenchmark(framesPerSubScene: 4);
		bench.gameObject.SetActive(true);
		bool done = false;
		bench.BenchmarkDoneSignal.AddListener(() => done = true);
		Assert.True(Engine.RunUntil(() => done));

		var probe = bench.GetComponentInChildren<RenderProbe>(true);
		Assert.Equal(new[] { "SubScene_Forest@0", "SubScene_Forest@90", "SubScene_Forest@180", "SubScene_Forest@270",
			"SubScene_Herd@0", "SubScene_Herd@90", "SubScene_Herd@180", "SubScene_Herd@270" }, probe.renders);
		// Afterwards the scenery clone is gone, progress is 1 and one run is counted.
		Assert.Null(bench.transform.Find("PerformanceScenery(Clone)"));
		Assert.Equal(1f, bench.Progress);
		Assert.Equal(1, PlayerPrefs.GetInt("PerformanceBenchmark_RunCount"));
		// Each render takes at least 2 ms: at most 500 FPS.
		Assert.InRange(PerformanceBenchmark.AverageFPSScore, 1f, 500f);
		Assert.Equal(PerformanceBenchmark.AverageFPSScore, PlayerPrefs.GetFloat("PerformanceBenchmark_AVFPS"));
	}

	/// <summary>
	/// Three stored runs skip outside debug mode; two runs, or debug mode, still run the benchmark.
	/// </summary>
	[Theory]
	[InlineData(3, false, true)]
	[InlineData(2, false, false)]
	[InlineData(3, true, false)]
	public void BenchmarkSkipsAfterTheConfiguredRunsAndKeepsTheBestScore(int runs, bool debugMode, bool skipped)
	{
		StoreBenchmark(runs, 1000f);
		PerformanceBenchmark bench = MakeBenchmark(4, debugMode);
		bool wasSkipped = false, done = false;
		bench.BenchmarkSkippedSignal.AddListener(() => wasSkipped = true);
		bench.BenchmarkDoneSignal.AddListener(() => done = true);
		bench.gameObject.SetActive(true);
		Engine.Frame();

		Assert.Equal(skipped, wasSkipped);
		Assert.Equal(skipped, bench.transform.Find("PerformanceScenery(Clone)") == null);
		// The stored score is loaded even when the benchmark runs, and since a fresh run measures
		// at most about 500 FPS, the stored 1000 stays as the best.
		Assert.Equal(1000f, PerformanceBenchmark.AverageFPSScore);
		if (skipped) return;
		Assert.True(Engine.RunUntil(() => done));
		Assert.Equal(runs + 1, PlayerPrefs.GetInt("PerformanceBenchmark_RunCount"));
		Assert.Equal(1000f, PlayerPrefs.GetFloat("PerformanceBenchmark_AVFPS"));
		Assert.Equal(1000f, PerformanceBenchmark.AverageFPSScore);
	}

	/// <summary>
	/// Activating MenuRoot must create a MenuContext and attach a mediator beside each view.
	/// </summary>
	[Fact]
	public void MenuRootGivesItsViewsMediatorsAndSendsTappedCards()
	{
		GameObject root = Host.Make("MenuRoot");
		var menuRoot = root.AddComponent<MenuRoot>();
		GameObject menu = Host.Make("Menu", root.transform);
		menu.AddComponent<MenuView>();
		GameObject caroussel = Host.Make("Caroussel", menu.transform);
		caroussel.AddComponent<CarousselView>();
		GameObject overall = Host.Make("Overall", menu.transform);
		overall.AddComponent<OverallView>();
		GameObject content = Host.Make("Content", menu.transform);
		content.AddComponent<ContentView>();
		var cards = new CardView[3];
		for (int i = 0; i < cards.Length; i++)
		{
			GameObject card = Host.Make("Card" + i, caroussel.transform);
			cards[i] = card.AddComponent<CardView>();
			Engine.SetField(cards[i], "button", card.AddComponent<Button>());
		}
		root.SetActive(true);
		Engine.Frame();

		Assert.IsType<MenuContext>(menuRoot.context);
		Assert.NotNull(menu.GetComponent<MenuMediator>());
		Assert.NotNull(caroussel.GetComponent<CarousselMediator>());
		Assert.NotNull(overall.GetComponent<OverallMediator>());
		Assert.NotNull(content.GetComponent<ContentMediator>());
		Assert.All(cards, c => Assert.NotNull(c.GetComponent<CardMediator>()));

		var clicked = new List<CardView>();
		// Clicks reach listeners through the CardClickedSignal instance bound in the context,
		// carrying the clicked CardView in click order.
		menuRoot.context.injectionBinder.GetInstance<CardClickedSignal>().AddListener(clicked.Add);
		cards[1].GetComponent<Button>().onClick.Invoke();
		cards[2].GetComponent<Button>().onClick.Invoke();
		Assert.Equal(new[] { cards[1], cards[2] }, clicked);
	}

	/// <summary>Taps with the given pause between them; the one at outsideIndex (if any) at the bottom-right corner.</summary>
	static void Taps(int count, float pause, int outsideIndex, float insideY)
	{
		// Every tap lands 20 px from the right edge; the tap at outsideIndex uses Screen.height -
		// insideY, moving it to the opposite vertical edge, and -1 keeps every tap inside.
		for (int i = 0; i < count; i++)
		{
			Tap(Screen.width - 20f, i == outsideIndex ? Screen.height - insideY : insideY);
			Engine.Run(pause);
		}
	}

	/// <summary>
	/// Reads every Dino asset under Resources and reports each one's IsUnlocked.
	/// </summary>
	static bool[] DinoLocks() { return Resources.LoadAll<Dino>(string.Empty).Select(d => d.IsUnlocked).ToArray(); }

	static void MakeCardUnlocker()
	{
		GameObject go = Host.Make("DebugCardUnlocker");
		go.AddComponent<DebugCardUnlocker>();
		go.SetActive(true);
	}

	[Fact]
	public void DebugCardUnlockerUnlocksEveryDinoAfterFiveTapsTopRight()
	{
		Assert.Contains(false, DinoLocks());
		MakeCardUnlocker();
		// Four taps near the top-right corner leave some dino locked; the fifth unlocks them all.
		Taps(4, 0.2f, -1, Screen.height - 20f);
		Assert.Contains(false, DinoLocks());
		Taps(1, 0.2f, -1, Screen.height - 20f);
		Assert.All(DinoLocks(), Assert.True);
	}

	/// <summary>
	/// Pauses of 0.9 s still chain the taps and 1.1 s breaks the chain; a third tap moved to the
	/// bottom also prevents the unlock.
	/// </summary>
	[Theory]
	[InlineData(0.9f, -1, true)]
	[InlineData(1.1f, -1, false)]
	[InlineData(0.2f, 2, false)]
	public void DebugCardUnlockerCountsOnlyTapsInTheSquareWithinTheTimeout(float pause, int outsideIndex, bool unlocked)
	{
		MakeCardUnlocker();
		Taps(5, pause, outsideIndex, Screen.height - 20f);
		Assert.Equal(unlocked, DinoLocks().All(u => u));
	}

	static void SetBuildDetails(string text)
	{
		// Overwrites the text of the loaded build_details asset, which BuildDetails reads the next
		// time it loads.
		Engine.SetField(Resources.Load<TextAsset>("build_details"), "text", text);
	}

	[Fact]
	public void BuildDetailsReadsVersionNumberAndDate()
	{
		// Values come from the project's own build_details resource.
		Assert.Equal("1.0.0", BuildDetails.Version);
		Assert.Equal("17", BuildDetails.BuildNumber);
		Assert.Equal("14 Mar 2017 10:30:00", BuildDetails.BuildDate);
	}

	[Fact]
	public void BuildDetailsFallsBackOnEmptyValuesAndRetriesAfterAMissingKey()
	{
		// A missing build_date key throws; the next read succeeds, so a failed load is not kept as
		// loaded.
		SetBuildDetails("version=2.1\r\nbuild_number=\r\n");
		Assert.ThrowsAny<Exception>(() => BuildDetails.Version);

		SetBuildDetails("# local\r\nversion=2.1\r\nbuild_number=\r\nbuild_date=\r\n");
		Assert.Equal("2.1", BuildDetails.Version);
		// An empty build_number reads as "Local build" and an empty build_date as the current time
		// in "d MMM yyyy HH:mm:ss".
		Assert.Equal("Local build", BuildDetails.BuildNumber);
		DateTime date = DateTime.ParseExact(BuildDetails.BuildDate, "d MMM yyyy HH:mm:ss", null);
		Assert.InRange(DateTime.Now - date, TimeSpan.Zero, TimeSpan.FromMinutes(1));
	}

	[Fact]
	public void AppSettingsLimitTheResolutionKeepTheScreenOnAndEscapeLoadsTheNextScene()
	{
		// Starting at index 2, the last scene, so Escape must wrap around to index 0.
		LoadScenes(2, "Start", "Menu2D", "MenuHamsters");
		// 2560 x 1440 at 500 DPI: the limiter caps the width at 1440 and keeps 16:9, giving 1440 *
		// 1440 / 2560 = 810 high, while the size in cm still uses the original pixels, so 2560 /
		// 500 * 2.54 is about 13.0 cm.
		Engine.SetScreen(2560, 1440, 500f);
		GameObject settings = Host.Make("AppSettings");
		settings.AddComponent<ScreenResLimiter>();
		settings.AddComponent<SetScreenSleeptime>();
		settings.AddComponent<LoadNextSceneOnBtnEscape>();
		settings.SetActive(true);
		Engine.Frame();

		Assert.Equal((1440, 810), (Screen.width, Screen.height));
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.Equal(1440f / 2560f, ScreenHelper.GetResolutionChangedRatio(), 4);
		Assert.Equal(2560f / 500f * 2.54f, ScreenHelper.GetScreenSizeCM().x, 3);
		Assert.Equal(1440f / 500f * 2.54f, ScreenHelper.GetScreenSizeCM().y, 3);

		// Press, release, then one more frame for the scene load; the settings object must survive
		// it.
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
		Engine.ReleaseKey(KeyCode.Escape);
		Engine.Frame();
		Engine.Frame();
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		Assert.True(settings != null);

		GameObject ui = Host.Make("EventSystem");
		ui.AddComponent<EventSystem>();
		ui.SetActive(true);
		GameObject canvas = Host.Make("Canvas");
		var button = Host.Make("Button", canvas.transform).AddComponent<Button>();
		canvas.SetActive(true);
		// Turning the event system off clears EventSystem.current and makes buttons
		// non-interactable; turning it on restores both.
		InputHelper.SetEventSystemState(false);
		Assert.Null(EventSystem.current);
		Assert.False(button.interactable);
		InputHelper.SetEventSystemState(true);
		Assert.NotNull(EventSystem.current);
		Assert.True(button.interactable);
	}

	/// <summary>
	/// Four bottom-right taps 0.5 s apart wrap from scene 2 to 0; 1.1 s pauses, or a third tap at
	/// the top, leave scene 2 active.
	/// </summary>
	[Theory]
	[InlineData(0.5f, -1, 0)]
	[InlineData(1.1f, -1, 2)]
	[InlineData(0.2f, 2, 2)]
	public void MultiTapLoadsTheNextSceneOnlyForQuickTapsInsideTheArea(float pause, int outsideIndex, int scene)
	{
		LoadScenes(2, "Start", "Menu2D", "MenuHamsters");
		GameObject go = Host.Make("MultiTap");
		go.AddComponent<LoadNextSceneOnMultiTap>();
		go.SetActive(true);
		Taps(4, pause, outsideIndex, 20f);
		// One more frame lets a triggered scene load finish before checking.
		Engine.Frame();
		Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
	}
}
