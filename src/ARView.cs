/*
 * Runs the AR scene's view. It waits for the scene-load signals, switches on the back or front
 * camera that the incoming TransitionData asks for, and wires three UI buttons that it finds by
 * name. FinishedLoadScene stores that TransitionData, and the exit and camera-switch handlers copy
 * its menu type and camera flag into the next TransitionData they dispatch. HideUI plays the
 * button out-animations and fades the view before the next scene arrives. In hamster mode the view
 * also switches between marker tracking and the front-facing gesture setup.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using DG.Tweening;

public class ARView : View
{
    [SerializeField]
    private GameObject HamsterFrontFacingSetup;

    [SerializeField]
    private GameObject ARCamBack;

    [SerializeField]
    private GameObject ARCamFront;

    [SerializeField]
    private ARErrorHandler arErrorHandler;

    private ARShareHandler shareHandler;

    /// <summary>
    /// Payload of the last FinishLoadSceneSignal, stored by FinishedLoadScene and read by the exit
    /// and camera-switch handlers.
    /// </summary>
    private TransitionData transitionData;

    [Inject]
    public BeginLoadSceneSignal BeginLoadSceneSignal { get; set; }

    [Inject]
    public FinishLoadSceneSignal FinishLoadSceneSignal { get; set; }

    [Inject]
    public LoadMenuSceneSignal LoadMenuSceneSignal { get; set; }

    [Inject]
    public LoadARSceneSignal LoadARSceneSignal { get; set; }

    protected override void Awake()
    {
        base.Awake();

        // Both AR cameras start inactive so that FinishedLoadScene can turn on just the one the
        // transition asks for; the hamster setup may be absent from the scene, hence the null
        // check.
        if (HamsterFrontFacingSetup != null)
        {
            HamsterFrontFacingSetup.SetActive( false );
        }

        ARCamBack.SetActive( false );
        ARCamFront.SetActive( false );
    }

    protected override void Start()
    {
        base.Start();
        // AddOnce detaches each handler after its first dispatch, so this view reacts to one load
        // finish and one load begin.
        FinishLoadSceneSignal.AddOnce(FinishedLoadScene);
        BeginLoadSceneSignal.AddOnce(BeginLoadScene);

        // GameObject.Find matches by name and returns only active objects, so these three buttons
        // must exist and be active when Start runs.
        var verzamelingButton = GameObject.Find("r_VerzamelingButton");
        verzamelingButton.GetComponent<Button>().onClick.AddListener(OnVerzamelingButtonClicked);

        var fotoButton = GameObject.Find("r_FotoButton");
        fotoButton.GetComponent<Button>().onClick.AddListener(OnFotoButtonClicked);

        var btnFrontFacingCamera = GameObject.Find("r_BtnFrontFacingCamera");
        btnFrontFacingCamera.GetComponent<Button>().onClick.AddListener(OnFrontFacingCameraClicked);

        shareHandler = FindObjectOfType<ARShareHandler>();
    }

    public void ExitToCollectionMenu()
    {
        // Keeps the current menu type and camera flag, sets the load type to ToMenu2DNormal and
        // passes the last scanned dino, which is null when the scene has no CardUnlocker.
        LoadMenuSceneSignal.Dispatch(new TransitionData(GetLastUnlockedDino(), transitionData.MenuType, SceneLoadType.ToMenu2DNormal, transitionData.ARFrontFacingCamera));

        // Removing the listener keeps later clicks on this button from dispatching a second menu
        // load while the transition runs.
        var verzamelingButton = GameObject.Find("r_VerzamelingButton");
        if ( verzamelingButton != null ) {
        var button = verzamelingButton.GetComponent<Button>();
        if ( button != null ) {
        button.onClick.RemoveListener(OnVerzamelingButtonClicked);
        }
        }

        // Stopping the Vuforia object tracker halts target detection while the scene is being
        // left.
        if ( TrackerManager.Instance != null ) {
        var objTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if ( objTracker != null ) {
        objTracker.Stop();
        }
        }

        ARTarget arTarget = FindObjectOfType<ARTarget>();
        if (arTarget != null)
        {
            arTarget.TransitionOut();
        }
    }

    private void FinishedLoadScene(TransitionData data)
    {
        Debug.Log("FinishedLoadScene");
        transitionData = data;
        // The flag picks which of the two cameras goes live, and the error handler is bound to
        // that same camera.
        if (data.ARFrontFacingCamera)
        {
            ARCamFront.SetActive( true );
            if ( arErrorHandler != null ) {
                arErrorHandler.Initialize( ARCamFront );
            }
        }
        else
        {
            ARCamBack.SetActive( true );
            if ( arErrorHandler != null ) {
                arErrorHandler.Initialize( ARCamBack );
            }
        }

        ARShareHandler shareHandler = FindObjectOfType<ARShareHandler>();
        if (shareHandler != null)
        {
            shareHandler.isHamsterMode = data.MenuType == MenuLoadType.Hamsters;
        }

        if (transitionData.MenuType == MenuLoadType.Hamsters)
        {
            InitHamsterControllers();
        }
    }

    private void BeginLoadScene(TransitionData data)
    {
        HideUI();
    }

    private void InitHamsterControllers()
    {
        // In front-facing mode the camera focus is turned off, the marker trackable handlers and
        // the ARTarget are deactivated, and the gesture poser and front-facing setup are switched
        // on; back-camera mode keeps the trackable handlers active and the gesture poser inactive.
        if (transitionData.ARFrontFacingCamera)
        {
            var arCamFocus = GameObject.FindObjectOfType<ARCameraFocus>();
            if (arCamFocus != null)
            {
                arCamFocus.enabled = false;
            }
            
            
        }

        if (HamsterFrontFacingSetup != null && transitionData.ARFrontFacingCamera)
        {
            HamsterFrontFacingSetup.SetActive( true );
        }

        var hamsterSelector = GameObject.FindObjectOfType<HamsterSelector>();
        if (hamsterSelector != null)
        {
            hamsterSelector.ShowUI(transitionData.ARFrontFacingCamera);
        }

        var trackableHandlers = GameObject.FindObjectsOfType<HamsterTrackableEventHandler>();
        foreach (var trackable in trackableHandlers)
        {
            trackable.gameObject.SetActive( !transitionData.ARFrontFacingCamera );
        }

        var gesturePoser = GameObject.FindObjectOfType<HamsterGesturePoser>();
        if (gesturePoser != null)
        {
            gesturePoser.gameObject.SetActive( transitionData.ARFrontFacingCamera );
        }

        // disable other games element in frontfacing camera mode 
        if ( transitionData.ARFrontFacingCamera ) {
          var arTarget = FindObjectOfType<ARTarget>();
          if ( arTarget != null ) {
             arTarget.gameObject.SetActive( false );
          }
        }
    }

    private void OnVerzamelingButtonClicked()
    {
        ExitToCollectionMenu();
    }

    private void OnFotoButtonClicked()
    {
        if (shareHandler != null)
        {
            shareHandler.Open();
        }
    }

    private Dino GetLastUnlockedDino()
    {
        CardUnlocker cardUnlocker = GameObject.FindObjectOfType<CardUnlocker>();
        if ( cardUnlocker != null) {
            return cardUnlocker.GetLastScannedDino();
        }
        return null;
    }

    private void OnFrontFacingCameraClicked()
    {
        HideUI();
        // Reloads the AR scene with the camera flag inverted, so back (false) becomes front (true)
        // and the reverse; ChangeTargetFrameRateCommand maps ARNoDalrarix to 25 fps.
        LoadARSceneSignal.Dispatch(new TransitionData(GetLastUnlockedDino(), transitionData.MenuType, SceneLoadType.ARNoDalrarix, !transitionData.ARFrontFacingCamera));
    }

    private void HideUI()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a call
        // that arrives after the view is gone returns here.
        if (this == null)
        {
            return;
        }

        var buttons = GameObject.FindObjectsOfType<ButtonOutAnimation>();
        foreach (var button in buttons)
        {
            button.Trigger();
        }

        var canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null) canvasGroup.DOFade(0, 0.5f);

        var hamsterSelector = GameObject.FindObjectOfType<HamsterSelector>();
        if (hamsterSelector != null)
        {
            hamsterSelector.HideUI();
        }
    }
}
