/*
 * Tests a gaze-driven VR menu, using xunit on an EngineTest base that drives frames through
 * Engine.Run, RunUntil and Frame. The wall tests boot the host and dispatch a load signal for a
 * named dino. When MenuVR loads, a hand-built WallView is wired through Engine.SetField from slot
 * layouts, gaze buttons, sounds, a card prefab and a timeline. The tests then aim the GazeCaster
 * with Look and assert on positions, colliders, colours, audio and dispatched signals. The gaze
 * tests skip the scene and place bare GazeListener targets in front of a fresh eye.
 */
using System;
using System.Linq;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class VRMenuTests : EngineTest
{
	/// <summary>
	/// Created by MakeEye, either directly or through BuildWall; Look needs it to exist first.
	/// </summary>
	GazeCaster eye;
	/// <summary>
	/// Assigned only in BuildWall, so it is only meaningful in tests that went through LoadVRMenu.
	/// </summary>
	WallView wall;

	/// <summary>
	/// Takes the first Dino resource whose Name matches; First throws when none does, which fails
	/// the test.
	/// </summary>
	static Dino DinoNamed(string name) { return Resources.LoadAll<Dino>(string.Empty).First(d => d.Name == name); }

	/// <summary>
	/// Resolves signals from the first context's injection binder; it is called here only after
	/// Host.Boot.
	/// </summary>
	static T Signal<T>() { return Context.firstContext.injectionBinder.GetInstance<T>(); }

	static GameObject Find(string name) { return GameObject.Find(name); }

	/// <summary>
	/// Only turns the eye toward the target and never moves it; Look(Vector3.up) is how tests turn
	/// the gaze off their targets.
	/// </summary>
	void Look(Vector3 at) { eye.transform.rotation = Quaternion.LookRotation(at - eye.transform.position); }

	/// <summary>Boots, loads MenuVR for the dino with the wall built in it as the scene holds it, and runs until the transition is gone.</summary>
	void LoadVRMenu(string dino, Action<Transform> extra = null)
	{
		Host.Boot();
		// Subscribed before the dispatch below, so the wall is built under the MenuRoot in the
		// same load that activates MenuVR.
		SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "MenuVR") BuildWall(Object.FindObjectOfType<MenuRoot>().transform, extra); };
		Signal<LoadVRMenuSceneSignal>().Dispatch(new TransitionData(DinoNamed(dino), SceneLoadType.ToMenuVRNormal));
		// Loading counts as done only when MenuVR is active and no SafariCrossSceneTransition
		// object remains; a false result from RunUntil fails the test.
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "MenuVR" && Object.FindObjectOfType<SafariCrossSceneTransition>() == null));
	}

	void BuildWall(Transform root, Action<Transform> extra)
	{
		// Also creates the eye, so wall tests can call Look after LoadVRMenu.
		MakeEye();
		GameObject w = Host.Make("Wall");
		wall = w.AddComponent<WallView>();
		Transform layouts = Host.Make("Layouts", w.transform).transform;
		// Two layouts: "Layout1" holds one slot at x 0 with scale 1.2, and "Layout2" holds slots
		// at x -3 and 3 with scale 1.
		Slots(layouts, 1.2f, 0f);
		Slots(layouts, 1f, -3f, 3f);
		Engine.SetField(wall, "eraContainerTemplate", layouts);
		Engine.SetField(wall, "eraGroupBtnTemplate", Button("EraButton", w.transform, new Vector3(0, -4, 10)).gameObject);
		Engine.SetField(wall, "nextButton", Button("Next", w.transform, new Vector3(8, 0, 10)));
		Engine.SetField(wall, "previousButton", Button("Prev", w.transform, new Vector3(-8, 0, 10)));
		Engine.SetField(wall, "useArrowButtons", true);
		Engine.SetField(wall, "cardsMovementSwoosh", Sound("Swoosh", w.transform));
		Engine.SetField(wall, "cardsCenterNotification", Sound("Center", w.transform));
		Engine.SetField(wall, "carousselCardPrefab", CardPrefab());
		Engine.SetField(wall, "timelineView", Timeline(w.transform));
		// Runs before the wall is parented and activated, so objects added by the test exist under
		// root when the wall comes alive.
		extra?.Invoke(root);
		// With worldPositionStays false the wall keeps its local transform under root.
		w.transform.SetParent(root, false);
		// Activation comes last, after every private field has been filled.
		w.SetActive(true);
	}

	/// <summary>
	/// Each slot is placed in world space at (x, 1, 10) with uniform scale; for example
	/// Slots(layouts, 1f, -3f, 3f) yields "Layout2" with slots at (-3, 1, 10) and (3, 1, 10).
	/// </summary>
	static void Slots(Transform layouts, float scale, params float[] xs)
	{
		Transform layout = Host.Make("Layout" + xs.Length, layouts).transform;
		foreach (float x in xs)
		{
			Transform slot = Host.Make("Slot", layout).transform;
			slot.position = new Vector3(x, 1, 10);
			slot.localScale = Vector3.one * scale;
		}
	}

	/// <summary>
	/// Builds a gaze button with a 2×1 collider, a material from the "Gaze" shader and a
	/// GazeButtonAnimator bound to that renderer. No GazeListener is added here; the method returns
	/// whatever GetComponent finds after the animator is added.
	/// </summary>
	static GazeListener Button(string name, Transform parent, Vector3 position)
	{
		GameObject button = Host.Make(name, parent);
		button.transform.position = position;
		button.AddComponent<BoxCollider>().size = new Vector3(2, 1, 0.2f);
		button.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Gaze"));
		var animator = button.AddComponent<GazeButtonAnimator>();
		Engine.SetField(animator, "meshRenderer", button.GetComponent<MeshRenderer>());
		return button.GetComponent<GazeListener>();
	}

	/// <summary>
	/// The clip is 44100 samples at 44100 Hz in one channel, one second long; with playOnAwake off
	/// it sounds only when started.
	/// </summary>
	static AudioSource Sound(string name, Transform parent)
	{
		var source = Host.Make(name, parent).AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
		return source;
	}

	/// <summary>
	/// Builds the card template the wall uses, with a 4×5 collider as the card's own gaze target
	/// and a "Front" renderer whose colour the tests read. carZoomZOffset is 6, and the safari test
	/// later expects the zoomed card to pass z 6.
	/// </summary>
	static GameObject CardPrefab()
	{
		GameObject card = Host.Make("Card");
		card.AddComponent<BoxCollider>().size = new Vector3(4, 5, 0.2f);
		var view = card.AddComponent<WallCardView>();
		view.CardGazeListener = card.AddComponent<GazeListener>();
		var front = Host.Make("Front", card.transform).AddComponent<MeshRenderer>();
		front.sharedMaterial = new Material(Shader.Find("Card"));
		Engine.SetField(view, "frontMeshRenderer", front);
		Engine.SetField(view, "carZoomZOffset", 6f);
		// The Safari child sits 0.3 in front of the card, so once it is visible a gaze ray hits
		// its collider before the card's.
		GameObject button = Host.Make("Safari", card.transform);
		button.transform.localPosition = new Vector3(0, 0, -0.3f);
		button.AddComponent<BoxCollider>();
		view.ButtonGazeListener = button.AddComponent<GazeListener>();
		button.AddComponent<WallCardButton>();
		// The focus clip is 4410 samples at 44100 Hz, a tenth of a second.
		card.AddComponent<GazeAudioListener>().GetComponent<AudioSource>().clip = AudioClip.Create("Focus", 4410, 1, 44100, false);
		return Engine.Prefab(card, null);
	}

	/// <summary>
	/// The icon bubble is placed at y -6 and the year bubble at y -7, below the cards; both are
	/// handed to TimelineView as private fields.
	/// </summary>
	static TimelineView Timeline(Transform parent)
	{
		GameObject timeline = Host.Make("Timeline", parent);
		var view = timeline.AddComponent<TimelineView>();
		Ui("Canvas", timeline.transform).AddComponent<Canvas>();
		GameObject icon = Ui("Icon", timeline.transform);
		icon.transform.position = new Vector3(0, -6, 10);
		icon.AddComponent<CanvasGroup>();
		Ui("image", icon.transform).AddComponent<Image>();
		Ui("era", icon.transform).AddComponent<Text>();
		GameObject year = Ui("Year", timeline.transform);
		year.transform.position = new Vector3(0, -7, 10);
		Ui("year", year.transform).AddComponent<Text>();
		Engine.SetField(view, "IconBubble", icon);
		Engine.SetField(view, "YearBubble", year);
		return view;
	}

	/// <summary>
	/// In Unity, adding a RectTransform replaces the plain Transform, which makes the later
	/// RectTransform cast valid.
	/// </summary>
	static GameObject Ui(string name, Transform parent)
	{
		GameObject ui = Host.Make(name, parent);
		ui.AddComponent<RectTransform>();
		return ui;
	}

	/// <summary>
	/// Reads the instance material of the first child MeshRenderer, the card's Front; the tests use
	/// its alpha, 0.5 for a dimmed card and 1 for a focused one.
	/// </summary>
	static Color CardColor(string card) { return Find(card).GetComponentInChildren<MeshRenderer>().material.GetColor("_Color"); }

	/// <summary>
	/// GameObject.Find only sees active objects, and the lookup throws if the object has no
	/// collider.
	/// </summary>
	static bool ColliderOn(string name) { return Find(name).GetComponent<Collider>().enabled; }

	[Fact]
	public void EraWallBuildsCardsAndMovesBetweenEras()
	{
		LoadVRMenu("T-Rex");

		// Exactly three cards must exist; they are compared sorted by name.
		Assert.Equal(new[] { "BrontosaurusCard", "T-RexCard", "TriceratopsCard" }, Object.FindObjectsOfType<WallCardView>().Select(c => c.name).OrderBy(n => n));
		Assert.Same(DinoNamed("T-Rex"), wall.GetFocusedDino());
		// The focused T-Rex sits one unit closer than its x -3 slot, while Brontosaurus is parked
		// at x -20 with the layout-1 scale, half alpha and no collider.
		Assert.Equal(new Vector3(-3, 1, 11), Find("T-RexCard").transform.position);
		Assert.Equal(new Vector3(-20, 1, 10), Find("BrontosaurusCard").transform.position);
		Assert.Equal(1.2f, Find("BrontosaurusCard").transform.localScale.x);
		Assert.Equal(0.5f, CardColor("BrontosaurusCard").a);
		Assert.False(ColliderOn("BrontosaurusCard"));
		// Before any move only "EraGroup_-1" accepts gaze, and "EraGroup_1" does not.
		Assert.Equal(-10f, Find("year_145").transform.position.x);
		Assert.True(ColliderOn("EraGroup_-1"));
		Assert.False(ColliderOn("EraGroup_1"));

		Look(Find("EraGroup_-1").transform.position);
		Assert.True(Engine.RunUntil(() => wall.GetFocusedDino() == DinoNamed("Brontosaurus"), 80));
		Transform trex = Find("T-RexCard").transform, bronto = Find("BrontosaurusCard").transform;
		// While cards move, the era button and both arrows are disabled, so a second move cannot
		// start mid-animation.
		Assert.False(ColliderOn("EraGroup_-1") || ColliderOn("Next") || ColliderOn("Prev"));
		// The cards move in turn: T-Rex leaves and turns more than 30 degrees while Brontosaurus
		// still waits at x -20.
		Assert.True(Engine.RunUntil(() => trex.position.x > -2.5f));
		Assert.Equal(-20f, bronto.position.x);
		Assert.True(Quaternion.Angle(Quaternion.identity, trex.rotation) > 30f);
		var swoosh = Find("Swoosh").GetComponent<AudioSource>();
		// The swoosh follows the incoming card; 0.2 s after it starts, it sits at Brontosaurus'
		// position and that card has left x -20.
		Assert.True(Engine.RunUntil(() => swoosh.isPlaying));
		Engine.Run(0.2f);
		Assert.Equal(bronto.position, swoosh.transform.position);
		Assert.NotEqual(-20f, bronto.position.x);

		// Controls are re-enabled only once the move settles.
		Assert.True(Engine.RunUntil(() => ColliderOn("EraGroup_1") && ColliderOn("Next"), 120));
		Assert.True(Engine.RunUntil(() => Find("Center").GetComponent<AudioSource>().isPlaying, 60));
		Engine.Run(1f);
		// The settled focus point is the single layout-1 slot at x 0 plus one unit of z; T-Rex is
		// parked at x 17 and turned back to identity.
		Assert.True(Vector3.Distance(new Vector3(0, 1, 11), bronto.position) < 0.1f);
		Assert.True(Vector3.Distance(new Vector3(17, 1, 10), trex.position) < 0.1f);
		Assert.True(Quaternion.Angle(Quaternion.identity, trex.rotation) < 0.1f);
		Assert.Equal(1f, CardColor("BrontosaurusCard").a, 3);
		Assert.Equal(0.5f, CardColor("T-RexCard").a, 3);
		Assert.True(ColliderOn("BrontosaurusCard"));
		Assert.False(ColliderOn("T-RexCard") || ColliderOn("EraGroup_-1"));
		// The timeline follows the era: the year marker moves from x -10 to 10, and the Jura icon
		// is centred and opaque while Krijt is hidden.
		Assert.Equal(10f, Find("year_145").transform.position.x, 1);
		Assert.Equal(0f, Find("eraIcon_Jura").transform.position.x, 1);
		Assert.Equal(1f, Find("eraIcon_Jura").GetComponent<CanvasGroup>().alpha, 2);
		Assert.Equal(0f, Find("eraIcon_Krijt").GetComponent<CanvasGroup>().alpha);
		// When both cards are told to take focus, only the focused card plays its focus sound.
		foreach (Transform card in new[] { trex, bronto }) card.GetComponent<GazeListener>().TakeFocus();
		Assert.Equal(new[] { false, true }, new[] { trex, bronto }.Select(c => c.GetComponent<AudioSource>().isPlaying));

		// The Prev arrow returns focus to T-Rex within 1.2 s.
		Look(Find("Prev").transform.position);
		Engine.Run(1.2f);
		Assert.Same(DinoNamed("T-Rex"), wall.GetFocusedDino());
	}

	[Fact]
	public void GazingAnUnlockedCardLoadsItsSafariInVR()
	{
		LoadVRMenu("T-Rex");
		TransitionData loaded = null;
		Signal<LoadDinoSafariSceneSignal>().AddListener(d => loaded = d);
		Transform card = Find("T-RexCard").transform, button = card.Find("Safari");
		// The Safari button stays at zero scale until its card is focused.
		Assert.Equal(Vector3.zero, button.localScale);

		Look(card.position);
		// Gaze ends on the button because its collider lies in front of the card.
		Assert.True(Engine.RunUntil(() => eye.CurrentListener == button.GetComponent<GazeListener>(), 120));
		// A focused card grows to 1.2 and moves toward the eye past z 6 before anything loads.
		Assert.Equal(1.2f, card.localScale.x, 2);
		Assert.True(card.position.z < 6f);
		Assert.Equal(Vector3.one, button.localScale);
		Assert.Null(loaded);

		// A further 1.1 s of gaze dispatches LoadDinoSafariSceneSignal with ToSafariVR, and the
		// SafariTRex scene follows.
		Engine.Run(1.1f);
		Assert.Same(DinoNamed("T-Rex"), loaded.Dino);
		Assert.Equal(SceneLoadType.ToSafariVR, loaded.LoadType);
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "SafariTRex"));
	}

	[Fact]
	public void LockedDinoSafariButtonDoesNotLoad()
	{
		LoadVRMenu("Triceratops");
		bool loaded = false;
		Signal<LoadDinoSafariSceneSignal>().AddListener(d => loaded = true);
		Transform card = Find("TriceratopsCard").transform, button = card.Find("Safari");

		// For this dino the card still zooms and shows its button, but focus stays on the card
		// because the button is not interactable.
		Look(card.position);
		Engine.Run(3f);
		Assert.Equal(1.2f, card.localScale.x, 2);
		Assert.Equal(Vector3.one, button.localScale);
		Assert.Same(card.GetComponent<GazeListener>(), eye.CurrentListener);
		Assert.False(button.GetComponent<GazeListener>().Interactable);

		// Looking away restores scale 1 and hides the button within 1.5 s, and no safari load is
		// ever dispatched.
		Look(Vector3.up);
		Engine.Run(1.5f);
		Assert.Equal(1f, card.localScale.x, 2);
		Assert.Equal(Vector3.zero, button.localScale);
		Assert.False(loaded);
	}

	[Theory]
	[InlineData(true, SceneLoadType.ToMenu2DTutorial)]
	[InlineData(false, SceneLoadType.ToMenu2DNormal)]
	public void VRMenuButtonsLoadThe2DMenuWithTheFocusedDino(bool gaze, SceneLoadType expected)
	{
		// Adds a camera rig with three eye cameras and a TALROVANOverlayUI icon. It also builds
		// MenuButtons inactive and activates it only after its button field is set.
		LoadVRMenu("Brontosaurus", root =>
		{
			GameObject rig = Host.Make("CamRig");
			Engine.SetField(rig.AddComponent<TALROVANOverlayUI>(), "buttonIcon", new Texture2D(64, 64));
			Transform eyes = Host.Make("EyeOffsetZ", Host.Make("HeadPivot", rig.transform).transform).transform;
			foreach (string name in new[] { "LeftEye", "RightEye", "CenterEye" })
				Host.Make(name, eyes).AddComponent<Camera>();
			rig.SetActive(true);
			GameObject buttons = Host.Make("MenuButtons", root);
			buttons.SetActive(false);
			var view = buttons.AddComponent<VRMenuButtonsView>();
			Engine.SetField(view, "btnToMenu2D", Button("ToMenu2D", buttons.transform, new Vector3(0, 4, 6)));
			buttons.SetActive(true);
		});
		TransitionData loaded = null;
		Signal<LoadMenuSceneSignal>().AddListener(d => loaded = d);
		// With gaze, 2 s on ToMenu2D loads the tutorial variant. Without gaze nothing loads in
		// that time, and a mouse press and release at bottom centre, one frame apart, loads the
		// normal variant.
		if (gaze) Look(Find("ToMenu2D").transform.position);
		Engine.Run(2f);
		if (!gaze)
		{
			Assert.Null(loaded);
			Engine.SetMousePosition(new Vector3(Screen.width / 2, 10));
			Engine.PressMouse(0);
			Engine.Frame();
			Engine.ReleaseMouse(0);
			Engine.Frame();
		}
		// Either path carries the currently focused dino.
		Assert.Same(DinoNamed("Brontosaurus"), loaded.Dino);
		Assert.Equal(expected, loaded.LoadType);
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Menu2D"));
	}

	[Theory]
	[InlineData("T-Rex", "Prev")]
	[InlineData("Brontosaurus", "Next")]
	public void EraFocusStopsAtTheFirstAndLastEra(string dino, string arrow)
	{
		LoadVRMenu(dino);
		Transform card = Find(dino + "Card").transform;
		Vector3 position = card.position;

		// At the first or last era, 2 s on the outward arrow changes neither the focus nor the
		// card's position.
		Look(Find(arrow).transform.position);
		Engine.Run(2f);
		Assert.Same(DinoNamed(dino), wall.GetFocusedDino());
		Assert.Equal(position, card.position);
	}

	void MakeEye()
	{
		GameObject eyeObject = Host.Make("Eye");
		eye = eyeObject.AddComponent<GazeCaster>();
		// Tests that place targets along z at x 0 expect the new eye to gaze at them without any
		// Look call.
		eyeObject.SetActive(true);
	}

	static GazeListener Target(string name, Vector3 position, Transform parent = null)
	{
		// Returned inactive under a 2×2 collider; callers activate it once all fields and
		// listeners are set.
		GameObject target = Host.Make(name, parent);
		target.transform.position = position;
		target.AddComponent<BoxCollider>().size = new Vector3(2, 2, 0.2f);
		return target.AddComponent<GazeListener>();
	}

	/// <summary>
	/// Reads the clip last assigned to the listener's AudioSource, which shows which cue
	/// GazeAudioListener used.
	/// </summary>
	static string ClipName(GazeListener listener) { return listener.GetComponent<AudioSource>().clip.name; }

	[Fact]
	public void GazeMovesFocusToTheNearestInteractableListener()
	{
		// The blocker at z 5 is non-interactable, so focus skips it and lands on the nearer
		// interactable panel rather than the target behind it.
		GazeListener behind = Target("Behind", new Vector3(0, 0, 15));
		GazeListener panel = Target("Panel", new Vector3(0, 0, 10));
		GazeListener blocker = Target("Blocker", new Vector3(0, 0, 5));
		blocker.Interactable = false;
		var audio = panel.gameObject.AddComponent<GazeAudioListener>();
		foreach (string clip in new[] { "onTakeFocusClip", "onGazeOutClip", "onGazeOutRecursiveClip" })
			Engine.SetField(audio, clip, AudioClip.Create(clip, 4410, 1, 44100, false));
		GazeListener button = Button("Button", panel.transform, new Vector3(4, 0, 10));
		Texture plain = new Texture2D(1, 1), hover = new Texture2D(1, 1);
		var menuButton = button.gameObject.AddComponent<VRMenuButton>();
		Engine.SetField(menuButton, "defaultTexture", plain);
		Engine.SetField(menuButton, "hoverTexture", hover);
		int gazeIns = 0, gazeOuts = 0, recursiveOuts = 0;
		panel.GazeInSignal.AddListener(() => gazeIns++);
		panel.GazeOutSignal.AddListener(() => gazeOuts++);
		panel.GazeOutRecursiveSignal.AddListener(() => recursiveOuts++);
		foreach (GazeListener root in new[] { behind, panel, blocker }) root.gameObject.SetActive(true);
		MakeEye();

		Engine.Frame();
		Assert.Same(panel, eye.CurrentListener);
		Assert.Equal("onTakeFocusClip", ClipName(panel));
		// Gaze-in fires between 0.9 s and 1.1 s of continuous focus.
		Engine.Run(0.9f);
		Assert.Equal(0, gazeIns);
		Engine.Run(0.2f);
		Assert.Equal(1, gazeIns);

		// Moving to the panel's child raises a plain gaze-out on the panel, not a recursive one.
		// The button shows its hover texture, scale 1.3 and a shader _GazePercentage equal to its
		// focus fraction.
		Look(button.transform.position);
		Engine.Run(0.6f);
		Assert.Same(button, eye.CurrentListener);
		Assert.Equal(1, gazeOuts);
		Assert.Equal(0, recursiveOuts);
		Assert.Equal("onGazeOutClip", ClipName(panel));
		Material material = button.GetComponent<MeshRenderer>().material;
		Assert.Same(hover, material.mainTexture);
		Assert.Equal(1.3f, button.transform.localScale.x, 2);
		Assert.Equal(button.FocusPercentage, material.GetFloat("_GazePercentage"));
		Assert.True(button.FocusPercentage > 0.5f);

		// Leaving the whole panel tree raises the recursive gaze-out and restores the plain
		// texture and scale 1.
		Look(Vector3.up);
		Engine.Run(0.6f);
		Assert.Null(eye.CurrentListener);
		Assert.Equal(1, recursiveOuts);
		Assert.Equal("onGazeOutRecursiveClip", ClipName(panel));
		Assert.Same(plain, material.mainTexture);
		Assert.Equal(1f, button.transform.localScale.x, 2);
	}

	[Theory]
	[InlineData(false, 0.9f, 0)]
	[InlineData(false, 3f, 1)]
	[InlineData(true, 3f, 2)]
	public void GazeInFiresAfterMaxFocusTime(bool gazeAndHold, float seconds, int fires)
	{
		GazeListener target = Target("Target", new Vector3(0, 0, 10));
		Engine.SetField(target, "GazeAndHold", gazeAndHold);
		int count = 0;
		target.GazeInSignal.AddListener(() => count++);
		target.gameObject.SetActive(true);
		MakeEye();

		// A normal listener fires once after about a second and then stops; gaze-and-hold fires
		// twice in 3 s.
		Engine.Run(seconds);
		Assert.Equal(fires, count);
	}

	[Theory]
	[InlineData(0f, true, 1)]
	[InlineData(3f, true, 0)]
	[InlineData(0f, false, 0)]
	public void UIListenerAtTheScreenCentreTakesFocusThroughAnEnabledRaycaster(float x, bool raycasterOn, int fires)
	{
		// The eye is tagged MainCamera and given a Camera for screen-centre UI raycasts. The image
		// is hit only at x 0 and only with the raycaster enabled; at x 3 it lies outside the
		// 2-wide rect.
		Host.Make("EventSystem").AddComponent<EventSystem>().gameObject.SetActive(true);
		GameObject canvas = Ui("Canvas", null);
		canvas.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
		canvas.AddComponent<GraphicRaycaster>().enabled = raycasterOn;
		GameObject button = Ui("Button", canvas.transform);
		button.transform.position = new Vector3(x, 0, 10);
		((RectTransform)button.transform).sizeDelta = new Vector2(2, 2);
		button.AddComponent<Image>();
		var listener = button.AddComponent<GazeListener>();
		int count = 0;
		listener.GazeInSignal.AddListener(() => count++);
		canvas.SetActive(true);
		MakeEye();
		eye.tag = "MainCamera";
		eye.gameObject.AddComponent<Camera>();

		Engine.Run(1.1f);
		Assert.Same(fires == 1 ? listener : null, eye.CurrentListener);
		Assert.Equal(fires, count);
	}

	[Fact]
	public void LosingFocusDrainsTheTimerAndRearmsGazeIn()
	{
		GazeListener target = Target("Target", new Vector3(0, 0, 10));
		int count = 0;
		target.GazeInSignal.AddListener(() => count++);
		target.gameObject.SetActive(true);
		MakeEye();

		// Focus for 0.6 s, away for 0.5 s, then 0.6 s back does not fire, so time is not kept
		// across the gap; 0.5 s more does fire.
		Engine.Run(0.6f);
		Look(Vector3.up);
		Engine.Run(0.5f);
		Look(target.transform.position);
		Engine.Run(0.6f);
		Assert.Equal(0, count);
		Engine.Run(0.5f);
		Assert.Equal(1, count);

		// After firing, 0.1 s away and 0.3 s back fires again, so the timer is not reset to zero
		// and leaving focus re-arms gaze-in.
		Look(Vector3.up);
		Engine.Run(0.1f);
		Look(target.transform.position);
		Engine.Run(0.3f);
		Assert.Equal(2, count);
	}

	[Fact]
	public void GazeAndHoldListenerGazedAgainWhileItsTimerDrainsRefillsAndFires()
	{
		GazeListener target = Target("Target", new Vector3(0, 0, 10));
		Engine.SetField(target, "GazeAndHold", true);
		int count = 0;
		target.GazeInSignal.AddListener(() => count++);
		target.gameObject.SetActive(true);
		MakeEye();

		// The timer is refilled after 0.1 s away: 1 s back yields exactly one fire while the
		// listener is still focusing.
		Engine.Run(0.6f);
		Look(Vector3.up);
		Engine.Run(0.1f);
		Look(target.transform.position);
		Engine.Run(1f);
		Assert.True(target.IsFocusing);
		Assert.Equal(1, count);
	}
}
