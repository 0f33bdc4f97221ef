/*
 * Runs a menu with two layouts under this transform: "r_VR" with gaze-activated buttons and
 * "r_360" with touch buttons. Each input dispatches a scene-load signal carrying the injected Dino
 * and a SceneLoadType. Start places the view at the origin, wires every listener, and renders the
 * "r_360" canvas through the TALROVANCamRig's CenterEye camera. Setup360Menu and SetupVRMenu each
 * switch off the other layout. The back-to-VR button checks the device first and shows a popup
 * instead of loading when a check fails.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;

public class VRMenuView : View
{
	#region Fields

	[Tooltip("VR buttons")]
	[SerializeField] GazeListener VRMenuButton;
	[SerializeField] GazeListener Switchto360Button;

	[Tooltip("360 buttons")]
	[SerializeField] Button BackToVRButton;
	[SerializeField] Button MenuButton;
	[SerializeField] NoGyroscoopPopupView noGyroscoopPopup;
	[SerializeField] BadPerformancePopupView badPerformancePopup;
	[SerializeField] BadPerformancePopupView smallDevicePopup;

	#endregion

	#region Injected Variables

	[Inject] public LoadVRMenuSceneSignal LoadVRMenuSceneSignal { get; set; }
	[Inject] public LoadMenuSceneSignal LoadMenuSceneSignal { get; set; }
	[Inject] public LoadDinoSafariSceneSignal LoadDinoSafariSceneSignal { get; set; }
	[Inject] public Dino Dino { get; set; }

	#endregion

	#region System Methods

	protected override void Start()
	{
		base.Start();

        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        // Only this button is null-checked; the other serialized references are used directly
        // below.
        if (VRMenuButton == null)
		{
			Debug.LogError("Please assign btnVRMenu");
		}
		else
		{
			VRMenuButton.GazeInSignal.AddListener(OnMenuVRGazeIn);
		}

		Switchto360Button.GazeInSignal.AddListener (OnSwitchto360ButtonGazed);
		MenuButton.onClick.AddListener(OnMenuButtonClicked);
		BackToVRButton.onClick.AddListener(OnBackToVRButtonClicked);


        // configure UI canvas, as we will be using VR Overlay
        TALROVANCamRig camRig = FindObjectOfType<TALROVANCamRig>();
        // Needs an TALROVANCamRig in the scene with a HeadPivot/EyeOffsetZ/CenterEye camera, otherwise
        // this line throws.
        transform.Find("r_360").GetComponent<Canvas>().worldCamera = camRig.transform.FindChild("HeadPivot/EyeOffsetZ/CenterEye").GetComponent<Camera>();
        // A plane distance of 1 draws the screen-space-camera canvas one unit in front of the eye
        // camera.
        transform.Find("r_360").GetComponent<Canvas>().planeDistance = 1;




        // hook into VR Overlay buttons
        HookVROverlayButton();



	}

	void OnSwitchto360ButtonGazed() {
		// Gazing at the switch button loads the 360 tutorial without any device checks.
		LoadDinoSafariSceneSignal.Dispatch (new TransitionData (Dino, SceneLoadType.ToSafari360Tutorial));
	}

	#endregion

	#region Event Handlers for Triggers and Buttons

	void OnBackToVRButtonClicked()
	{
		// The checks run in order, and the first one that fails shows its popup and returns. The
		// editor skips only the gyroscope check. For example, a device with a gyroscope and a 7.9
		// cm wide screen gets the small-device popup.
		if ( !SystemInfo.supportsGyroscope && !Application.isEditor ) {
			noGyroscoopPopup.Show ();
			// AddOnce removes this handler after its first call.
			noGyroscoopPopup.BackButtonClickedSignal.AddOnce (() => {
				noGyroscoopPopup.Hide ();
			});
			return;
		} else if (ScreenHelper.GetScreenSizeCM ().x < 8.5f) {
			smallDevicePopup.Show ();
			smallDevicePopup.BackButtonClickedSignal.AddListener (() => {
				smallDevicePopup.Hide ();
			});
			// Continue on the small-device popup still enters the VR tutorial.
			smallDevicePopup.ContinueButtonClickedSignal.AddListener (() => {
				smallDevicePopup.Hide ();
				LoadDinoSafariSceneSignal.Dispatch (new TransitionData (Dino, SceneLoadType.ToSafariVRTutorial));
			});
			return;
		} else if ( PerformanceBenchmark.AverageFPSScore < 25 ) {
			badPerformancePopup.Show ();
			badPerformancePopup.BackButtonClickedSignal.AddListener (() => {
				badPerformancePopup.Hide ();
			});
			badPerformancePopup.ContinueButtonClickedSignal.AddListener (() => {
				badPerformancePopup.Hide ();
				LoadDinoSafariSceneSignal.Dispatch (new TransitionData (Dino, SceneLoadType.ToSafariVRTutorial));
			});
			return;
		} else {
			//proceed;
			LoadDinoSafariSceneSignal.Dispatch(new TransitionData(Dino, SceneLoadType.ToSafariVRTutorial));
		}
	}

	void OnMenuButtonClicked()
	{
		LoadMenuSceneSignal.Dispatch(new TransitionData(Dino, SceneLoadType.ToMenu2DNormal));
	}

	public void Setup360Menu()
	{
		// This hides the VR layout so only the 360 buttons remain.
		transform.Find("r_VR").gameObject.SetActive(false);
	}

	void OnMenuVRGazeIn()
	{
		LoadVRMenuSceneSignal.Dispatch(new TransitionData(Dino, SceneLoadType.ToMenuVRNormal));
	}

	public void SetupVRMenu()
	{
		// This hides the 360 layout so only the gaze buttons remain.
		transform.Find("r_360").gameObject.SetActive(false);
	}

	void HookVROverlayButton()
	{
		// If no overlay UI is in the scene, nothing is hooked and the overlay button does nothing
		// here.
		TALROVANOverlayUI OverlayUI = FindObjectOfType<TALROVANOverlayUI>();
		if (OverlayUI != null)
		{
			// hook button event handler
			OverlayUI.BtnPressEvent = OnVROverlayButtonPressed;

		}
	}

	void OnVROverlayButtonPressed()
	{
		// always launch into 360 mode
		LoadDinoSafariSceneSignal.Dispatch(new TransitionData(Dino, SceneLoadType.ToSafari360));
	}


	#endregion
}
