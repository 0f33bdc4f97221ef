// The start: plays Unity's part for the game's scripts (build list, prefabs, scene objects, frames),
// boots the app, runs one safari and goes back to the 2D menu, printing each step.
using System;
using System.Linq;
using Dalreto.Application;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game's scripts from a console. Main picks a dino and a load type from the arguments,
/// and Host.Boot builds the scene list and prefabs and loads the start scene. Main then dispatches
/// the safari signal, and after it the menu signal, through the first context's injection binder.
/// For each transition, RunUntil steps frames until the fade-out has finished and the
/// SafariCrossSceneTransition is gone, printing tutorial text on the way, and Report prints the
/// scene, frame-rate cap and camera mode. Exit codes are 0 on success, 1 for an unknown dino or
/// load type, and 2 when a wait returns false.
/// </summary>
static class Program
{
	static int Main(string[] args)
	{
		Engine.Reset();
		Dino[] dinos = Resources.LoadAll<Dino>(string.Empty);
		// args[0] may match either a dino's Name or its asset name; with no arguments the first
		// loaded dino is used.
		Dino dino = args.Length > 0 ? dinos.FirstOrDefault(d => d.Name == args[0] || d.name == args[0]) : dinos.First();
		SceneLoadType loadType = SceneLoadType.ToSafariVR;
		// Enum.TryParse is case-sensitive here, so a second argument must spell a SceneLoadType
		// name exactly.
		if (dino == null || args.Length > 1 && !Enum.TryParse(args[1], out loadType))
		{
			Console.WriteLine("Unknown dino or load type. Dinos: " + string.Join(", ", dinos.Select(d => d.Name)) +
				"; load types: " + string.Join(", ", Enum.GetNames(typeof(SceneLoadType))));
			return 1;
		}

		Host.Boot();
		Report("boot");

		var signals = Context.firstContext.injectionBinder;
		// Set by the fade-out listener. It is cleared before the menu transition so that wait
		// cannot pass on the safari's flag.
		bool transitionOut = false;
		signals.GetInstance<BeginLoadSceneSignal>().AddListener(d => Console.WriteLine("  transition in: " + d.LoadType));
		signals.GetInstance<FinishTransitionInSignal>().AddListener(() => Console.WriteLine("  screen covered, loading"));
		signals.GetInstance<FinishLoadSceneSignal>().AddListener(d => Console.WriteLine("  loaded " + SceneManager.GetActiveScene().name + ", frame-rate cap " + Application.targetFrameRate));
		signals.GetInstance<FinishTransitionOutSignal>().AddListener(() => { transitionOut = true; Console.WriteLine("  transition out finished"); });

		Console.WriteLine("Safari of " + dino.Name + " (" + loadType + ")");
		signals.GetInstance<LoadDinoSafariSceneSignal>().Dispatch(new TransitionData(dino, loadType));
		// A finished fade-out is not enough: the wait goes on until no SafariCrossSceneTransition
		// remains, which is when input counts as unlocked.
		if (!RunUntil(() => transitionOut) || !RunUntil(() => Object.FindObjectOfType<SafariCrossSceneTransition>() == null)) return 2;
		Console.WriteLine("  overlay gone, input unlocked");
		Report("safari");

		transitionOut = false;
		Console.WriteLine("Back to the 2D menu");
		signals.GetInstance<LoadMenuSceneSignal>().Dispatch(new TransitionData(MenuLoadType.Dinosaurs, SceneLoadType.ToMenu2DNormal, false));
		if (!RunUntil(() => transitionOut) || !RunUntil(() => Object.FindObjectOfType<SafariCrossSceneTransition>() == null)) return 2;
		Console.WriteLine("  overlay gone, input unlocked");
		Report("menu");
		return 0;
	}

	/// <summary>
	/// The last tutorial text seen, so each text prints once per appearance. It goes back to null
	/// when the overlay is gone, so the same text can print again later.
	/// </summary>
	static string shownText;

	/// <summary>Runs frames until done, printing the tutorial text the overlay shows.</summary>
	static bool RunUntil(Func<bool> done)
	{
		// Main treats a false result as a failed wait; 60 * 60 = 3600 is passed as the second
		// argument.
		return Engine.RunUntil(() =>
		{
			// GameObject.Find sees only active objects, so this finds the spawned overlay's text
			// and not the inactive prefab's.
			GameObject text = GameObject.Find("TutorialText");
			string shown = text == null ? null : text.GetComponent<Text>().text;
			if (shown != shownText && !string.IsNullOrEmpty(shown)) Console.WriteLine("  tutorial: " + shown.Replace("\n", " "));
			shownText = shown;
			return done();
		}, 60 * 60);
	}

	static void Report(string step)
	{
		TALROVANCamRig rig = Object.FindObjectOfType<TALROVANCamRig>();
		// The path follows the rig BuildScene makes. An active CenterEye means Cam360 and an
		// inactive one means CamVR; with no rig, as in the menus, no mode is printed.
		string mode = rig == null ? "" : ", camera " + (rig.transform.Find("HeadPivot/EyeOffsetZ/CenterEye").gameObject.activeSelf ? CameraMode.Cam360 : CameraMode.CamVR);
		Console.WriteLine(step + ": scene " + SceneManager.GetActiveScene().name + ", frame-rate cap " + Application.targetFrameRate + mode);
	}
}

/// <summary>Unity's part: the build list, the prefabs and what each scene holds, as the editor would have made them.</summary>
public static class Host
{
	/// <summary>Sets up the build list and prefabs, and loads the start scene.</summary>
	public static void Boot()
	{
		// Index 0 must be Start, because LoadScene(0) below loads it; each dino's environment
		// scene follows the six fixed ones.
		Engine.SetScenes(new[] { "Start", "Menu2D", "MenuHamsters", "MenuVR", "ARDinos", "ARHamsters" }
			.Concat(Resources.LoadAll<Dino>(string.Empty).Select(d => d.EnviromentScene)).ToArray());
		MakePrefabs();
		// Subscribed before the first load so the Start scene is built too.
		SceneManager.sceneLoaded += (scene, mode) => BuildScene(scene.name);
		SceneManager.LoadScene(0);
		Engine.Frame();
	}

	/// <summary>A new object under parent, inactive when it is a root so its scripts wake after their fields are set.</summary>
	public static GameObject Make(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		// Children are parented without keeping world position, and they inherit the root's
		// inactive state.
		if (parent == null) go.SetActive(false);
		else go.transform.SetParent(parent, false);
		return go;
	}

	public static void MakePrefabs()
	{
		GameObject root = Make("TransitionPrefab");
		root.layer = LayerMask.NameToLayer("Transition");
		var transition = root.AddComponent<SafariCrossSceneTransition>();
		// Private fields are filled by name, as serialized references would be, so each string
		// must match a field of SafariCrossSceneTransition.
		Engine.SetField(transition, "cam2D", Make("Cam2D", root.transform).AddComponent<Camera>());
		Engine.SetField(transition, "camsVR", new[] { Make("CamLeft", root.transform).AddComponent<Camera>(), Make("CamRight", root.transform).AddComponent<Camera>() });
		Engine.SetField(transition, "containerDinos", Make("Dinos", root.transform));
		Engine.SetField(transition, "containerHamsters", Make("Hamsters", root.transform));
		var loader = Make("Loader", root.transform).AddComponent<Animation>();
		loader.AddClip(new AnimationClip(), "spin");
		Engine.SetField(transition, "loaderAnimation", loader);
		GameObject player = Make("MediaPlayer", root.transform);
		player.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		Engine.SetField(transition, "mediaPlayer", player.AddComponent<MediaPlayerCtrl>());
		Engine.SetField(transition, "tutorialVRVideo", "tutorial_vr.mp4");
		Engine.SetField(transition, "tutorialARVideo", "tutorial_ar.mp4");
		Engine.SetField(transition, "cardboardIcon", Make("CardboardIcon", root.transform).AddComponent<Image>());
		Engine.SetField(transition, "tutorialTextField", Make("TutorialText", root.transform).AddComponent<Text>());
		Engine.SetField(transition, "cardboardCountdownText", Make("Countdown", root.transform).AddComponent<Text>());
		Engine.SetField(transition, "cardboardNotifyProgress", Make("Progress", root.transform).AddComponent<Image>());
		Engine.SetField(transition, "tapToContinueText", Make("TapToContinue", root.transform).AddComponent<Text>());
		Engine.SetField(transition, "fadeMaterials", new[] { new Material(Shader.Find("Unlit/Transparent")) });
		Engine.SetField(transition, "canvasGroup", Make("Canvas", root.transform).AddComponent<CanvasGroup>());
		// The root stays inactive, so the prefab's scripts never wake here.
		Engine.Prefab(root, "Prefabs/TransitionPrefab");

		GameObject worldText = Make("WorldText");
		foreach (string line in new[] { "Titel", "OnderTitel" })
			Make(line, worldText.transform).AddComponent<TextMesh>();
		Engine.Prefab(worldText, "Prefabs/WorldText");
	}

	/// <summary>What each scene holds: a context root with its TransitionView, and in a safari the camera rig.</summary>
	public static void BuildScene(string scene)
	{
		// The Start scene also gets a MenuRoot below, since no dino names it as its environment
		// scene.
		if (scene == "Start") Make("ApplicationRoot").AddComponent<ApplicationRoot>().gameObject.SetActive(true);
		bool safari = Resources.LoadAll<Dino>(string.Empty).Any(d => d.EnviromentScene == scene);
		GameObject root = Make(safari ? "DinoVRRoot" : "MenuRoot");
		if (safari) root.AddComponent<DinoVRRoot>();
		else root.AddComponent<MenuRoot>();
		Make("Transition", root.transform).AddComponent<TransitionView>();
		if (safari)
		{
			GameObject rig = Make("CamRig", root.transform);
			rig.AddComponent<TALROVANCamRig>();
			Transform eyes = Make("EyeOffsetZ", Make("HeadPivot", rig.transform).transform).transform;
			foreach (string eye in new[] { "LeftEye", "RightEye", "CenterEye" })
				Make(eye, eyes).AddComponent<Camera>();
		}
		// Activated last, so the scripts wake with the whole hierarchy, including the eye cameras,
		// already in place.
		root.SetActive(true);
	}
}
