/*
 * Drives a persistent overlay that covers a scene change. StartLoadTransition picks cameras and
 * tutorial content from the SceneLoadType, fades the canvas in, and either calls back at once or
 * first runs ShowTutorialText (video, text, cardboard countdown) and calls back at its end.
 * StopLoadTransition later fades everything out and calls back, and FinishTransitionOut waits,
 * unlocks input and destroys the object. From the start, LockUserInput disables UI raycasting
 * every frame until that final step stops it by name. Objects implementing
 * ITransitionEventListener are notified at the start and end of each fade.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SafariCrossSceneTransition : MonoBehaviour
{
    [SerializeField]
    string tutorialVRVideo;

    [SerializeField]
    string tutorialARVideo;

    /// <summary>
    /// The three tutorial texts are chosen by scene type in StartLoadTransition; tutorialTextExitVR
    /// has a line break.
    /// </summary>
    string tutorialTextGotoVR = "Plaats je telefoon in de VR-bril";
    string tutorialTextExitVR = "Haal je telefoon\nuit de VR-bril";
    string tutorialTextEnterAR = "Verzamel en scan alle speciale dinoplaatjes";

    [SerializeField]
    Camera cam2D;

    /// <summary>
    /// All VR cameras are switched together, always in the opposite state to cam2D.
    /// </summary>
    [SerializeField]
    Camera[] camsVR;

    [SerializeField]
    GameObject containerDinos;

    [SerializeField]
    GameObject containerHamsters;

    [SerializeField]
    Animation loaderAnimation;

    [SerializeField]
    MediaPlayerCtrl mediaPlayer;
    /// <summary>
    /// Its "_Cut" float is tweened from 0 to 50 to reveal the video and back to 0 to hide it.
    /// </summary>
    Material mediaPlayerMaterial;

    [SerializeField]
    Image cardboardIcon;

    [SerializeField]
    Text tutorialTextField;

    [SerializeField]
    Text cardboardCountdownText;

    [SerializeField]
    Image cardboardNotifyProgress;

    [SerializeField]
    string cardboardNotifyProgressProperty = "_Progress";

    /// <summary>
    /// Seconds of the cardboard countdown: with 6, the counter shows 6 down to 0 and fades start
    /// after 5 seconds.
    /// </summary>
    [SerializeField]
    int cardboardNotifyDuration = 6;

    [SerializeField]
    Text tapToContinueText;
    Tweener continueTextTween;

    /// <summary>
    /// FadeOut tweens these materials to transparent, then sets their color back to white.
    /// </summary>
    [SerializeField]
    Material[] fadeMaterials;

    [SerializeField]
    string materialsColorProperty = "_Color";

    [SerializeField]
    CanvasGroup canvasGroup;

    [SerializeField]
    float fadeInDuration = 1.5f;

    [SerializeField]
    float fadeOutDuration = 3f;

    [SerializeField]
    float audioFadeInOutTime = 0.7f;
    /// <summary>
    /// Mask with only this object's layer bit, e.g. layer 8 gives 256, so the overlay cameras
    /// render only overlay content.
    /// </summary>
    int myMask;

    /// <summary>
    /// isSkippable is true only while a tutorial video plays; Update turns a mouse press into
    /// skipTutorial, which ShowTutorialText consumes.
    /// </summary>
    bool isSkippable;
    bool skipTutorial;

    /// <summary>
    /// Kept so UnlockInputAndDestroySelf can choose its wait time.
    /// </summary>
    SceneLoadType sceneType;

    void Awake()
    {
        // The overlay must outlive the scene load so the same instance can fade out afterwards;
        // TransitionView finds it again with FindObjectOfType.
        DontDestroyOnLoad(gameObject);
        GameObjectExtention.SetLayerRecursive(gameObject, gameObject.layer, true);
        transform.position = new Vector3(-100000, 0, 0);

        mediaPlayerMaterial = mediaPlayer.GetComponent<Renderer>().material;

        myMask = 1 << gameObject.layer;

        // The loader stays stopped, rewound and hidden until FadeOut or the end of
        // ShowTutorialText turns it back on.
        loaderAnimation.playAutomatically = false;
        loaderAnimation.Stop();
        loaderAnimation.Rewind();
        loaderAnimation.gameObject.SetActive(false);

        cardboardCountdownText.text = string.Empty;
        SetUIElementStates(false);

        containerDinos.SetActive(false);
        containerHamsters.SetActive(false);

        mediaPlayer.gameObject.SetActive(false);
        mediaPlayerMaterial.SetFloat("_Cut", 0);
    }

    public void StartLoadTransition(SceneLoadType sceneType, bool isHamsterScene, SignalCallback callback)
    {
        this.sceneType = sceneType;
        containerDinos.SetActive(!isHamsterScene);
        containerHamsters.SetActive(isHamsterScene);

        // Started by name so UnlockInputAndDestroySelf can stop it with
        // StopCoroutine("LockUserInput").
        StartCoroutine("LockUserInput");

        // useVRCam selects the camera set for the destination; only the four VR scene types use VR
        // cameras.
        bool useVRCam = false;
        switch(sceneType)
        {
            case SceneLoadType.ToSafariVR:
            case SceneLoadType.ToSafariVRTutorial:
            case SceneLoadType.ToMenuVRNormal:
            case SceneLoadType.ToMenuVRTutorial:
                useVRCam = true;
                break;
        }
        
        // For exit-VR tutorials the text first shows on VR cameras, then ShowTutorialText switches
        // to useVRCam; e.g. ToMenu2DTutorial shows it in VR, then switches to 2D.
        bool useVRCamGoingToTutorial = false;
        string tutorialText = null;
        string tutorialVideo = null;
        bool showIconAndCountdown = true;

        switch(sceneType)
        {          
            case SceneLoadType.ToSafari360Tutorial:
            case SceneLoadType.ToMenu2DTutorial:
                tutorialText = tutorialTextExitVR;
                useVRCamGoingToTutorial = true;
                tutorialTextField.alignment = TextAnchor.MiddleCenter;
                break;

            // Enter-VR tutorials keep useVRCamGoingToTutorial false, so the video shows on the 2D
            // camera before switching to VR.
            case SceneLoadType.ToSafariVRTutorial:
            case SceneLoadType.ToMenuVRTutorial:
                tutorialText = tutorialTextGotoVR;
                tutorialVideo = tutorialVRVideo;
                tutorialTextField.alignment = TextAnchor.LowerCenter;
                break;

            case SceneLoadType.AR:
                tutorialText = tutorialTextEnterAR;
                tutorialVideo = tutorialARVideo;
                tutorialTextField.alignment = TextAnchor.LowerCenter;
                showIconAndCountdown = false;
                break;

            // tutorialText stays null here, so this type takes the plain fade path; only the
            // alignment changes.
            case SceneLoadType.ARNoDalrarix:
                tutorialTextField.alignment = TextAnchor.LowerCenter;
                showIconAndCountdown = false;
                break;
        }
        
        // Without tutorial text the callback runs as soon as the fade-in ends; otherwise it is
        // deferred until ShowTutorialText finishes.
        if(tutorialText == null)
        {
            SetCameras(useVRCam);
            StartCoroutine(FadeIn(callback));
        }
        else
        {
            SetCameras(useVRCamGoingToTutorial);
            StartCoroutine(FadeIn(
                () => 
                {
                    StartCoroutine(ShowTutorialText(useVRCam, showIconAndCountdown, tutorialText, tutorialVideo, callback));
                }
            ));
        }             
    }

    /// <summary>
    /// Shows or hides the tap text, cardboard icon, tutorial text, countdown and progress image
    /// together.
    /// </summary>
    void SetUIElementStates(bool state)
    {  
        tapToContinueText.gameObject.SetActive(state);
        cardboardIcon.gameObject.SetActive(state);
        tutorialTextField.gameObject.SetActive(state);
        cardboardCountdownText.gameObject.SetActive(state);
        cardboardNotifyProgress.gameObject.SetActive(state);
    }

    /// <summary>
    /// Depth 1000 draws these cameras after any lower-depth scene camera, and clearing only depth
    /// keeps that camera's image underneath.
    /// </summary>
    void SetCameras(bool useVRCam)
    {
        cam2D.gameObject.SetActive(!useVRCam);
        cam2D.cullingMask = myMask;
        cam2D.depth = 1000;
        cam2D.clearFlags = CameraClearFlags.Depth;

        foreach(var cam in camsVR)
        {
            cam.gameObject.SetActive(useVRCam);
            cam.cullingMask = myMask;
            cam.depth = 1000;
            cam.clearFlags = CameraClearFlags.Depth;
        }
    }

    /// <summary>
    /// The callback runs at the end of FadeOut, after the fade materials are reset.
    /// </summary>
    public void StopLoadTransition(SignalCallback callback)
    {
       StartCoroutine(FadeOut(callback));
    }

    public void FinishTransitionOut()
    {
        StartCoroutine(UnlockInputAndDestroySelf());
    }

    /// <summary>
    /// While skippable, a held left button sets skipTutorial; the tap text fades toward 0.7 alpha,
    /// otherwise toward 0, with a new tween started every frame.
    /// </summary>
    void Update()
    {
        if(Input.GetMouseButton(0) && isSkippable)
        {
            skipTutorial = true;
        }

        if(isSkippable)
        {
            tapToContinueText.DOFade(0.7f, 0.4f);
        }
        else
        {
            tapToContinueText.DOFade(0f, 0.13f);
        }
    }

    /// <summary>
    /// With fadeInDuration 1.5 the canvas reaches full alpha after 0.75 s; the callback runs after
    /// 1.5 s plus one frame, before the EndFadeIn event.
    /// </summary>
    IEnumerator FadeIn(SignalCallback callback)
    {
        FireEvent_StartFadeIn();

        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1, fadeInDuration * 0.5f);

        yield return new WaitForSeconds(fadeInDuration);
        yield return null;

        if(callback != null) callback();

        FireEvent_EndFadeIn();
    }

    /// <summary>
    /// With fadeOutDuration 3 the canvas fades over the last 1 s and the materials over the last
    /// 1.5 s; the callback runs after 3 s plus one frame.
    /// </summary>
    IEnumerator FadeOut(SignalCallback callback)
    {
        FireEvent_StartFadeOut();

        // start loader animation
        AnimationHelper.PlayFirstAvailableAnimation(loaderAnimation, WrapMode.PingPong, 3f);
        loaderAnimation.gameObject.SetActive(true);

        canvasGroup.alpha = 1;
        canvasGroup.DOFade(0, fadeOutDuration * 0.333f).SetDelay(fadeOutDuration * 0.666f);

        if(fadeMaterials != null)
        {
            foreach(var mat in fadeMaterials)
            {
                mat.DOFade(0, materialsColorProperty, fadeOutDuration * 0.5f).SetDelay(fadeOutDuration * 0.5f);
            }
        }
        yield return new WaitForSeconds(fadeOutDuration);
        yield return null;

        loaderAnimation.gameObject.SetActive(false);

        //reset the fade materials because they're persistent
        if(fadeMaterials != null)
        {
            foreach(var mat in fadeMaterials)
            {
                mat.SetColor(materialsColorProperty, Color.white);
            }
        }

        // The callback runs before the containers are hidden and before EndFadeOut is sent.
        if(callback != null) callback();
       
        containerDinos.SetActive(false);
        containerHamsters.SetActive(false);

        FireEvent_EndFadeOut();
    }

    IEnumerator ShowTutorialText(bool useVRCam, bool showIconAndCountdown, string tutorialText, string tutorialVideo, SignalCallback callback)
    {
        var hasVideo = tutorialVideo != null;
        // Only a tutorial with a video can be skipped by tapping.
        isSkippable = hasVideo;

        //Disable loader animation
        loaderAnimation.playAutomatically = false;
        loaderAnimation.Stop();
        loaderAnimation.Rewind();
        
        mediaPlayerMaterial.SetFloat("_Cut", 0);
        if(hasVideo)
        {
            mediaPlayer.Load(tutorialVideo);
            mediaPlayer.Play();
            mediaPlayer.gameObject.SetActive(true);

            // The reveal starts 0.7 s after playback begins and takes 0.7 s.
            mediaPlayerMaterial.DOFloat(50, "_Cut", 0.7f).SetDelay(0.7f);
        }


        tutorialTextField.text = tutorialText;
        // Alpha is set to 0, keeping the RGB values, so the text fades in over one second.
        tutorialTextField.color = new Color(tutorialTextField.color.r, tutorialTextField.color.g, tutorialTextField.color.b, 0f);
        tutorialTextField.DOFade(1f, 1f);
        tutorialTextField.gameObject.SetActive(true);

        if(isSkippable)
            tapToContinueText.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);

        // Without a video the loop never runs; with one it checks every 0.5 s until a tap or 90%
        // of the video's duration.
        while(!skipTutorial && hasVideo && mediaPlayer.GetSeekPosition() < mediaPlayer.GetDuration() * 0.9f)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // Both flags are cleared so Update stops accepting taps and fades the tap text out.
        skipTutorial = false;
        isSkippable = false;

        //Disable video player if still active
        if(hasVideo)
        {
            // Hides the video over 0.4 s, stops it after 0.7 s, then waits 0.1 s more.
            mediaPlayerMaterial.DOFloat(0, "_Cut", 0.4f);
            yield return new WaitForSeconds(0.7f);
            mediaPlayer.Stop(); 
            yield return new WaitForSeconds(0.1f);
        }

        // The media player object is destroyed whether or not a video was shown.
        Destroy(mediaPlayer.gameObject);
        
        //Show the cardboard logo and a countdown
        SetUIElementStates(true);

        // Icon and counter start transparent and the progress value at 0, so elements hidden by
        // showIconAndCountdown stay invisible.
        cardboardIcon.color = new Color(1,1,1,0);
        cardboardCountdownText.color = new Color(1,1,1,0);
        cardboardNotifyProgress.material.SetFloat(cardboardNotifyProgressProperty, 0f);

        Tweener fadeIn;
        Tweener fadeInCounter;
        Tweener fadeOutCounter;
        Tweener fadeOutText;
        Tweener progressIn;
        
        // With duration 6: counter and icon fade in over 1 s and out from 5 s to 6 s; progress
        // runs from 1 to 0 between 1 s and 6 s; the coroutine then resumes at 6 s.
        if(showIconAndCountdown)
        {
            StartCoroutine(DoCountDown());
            fadeInCounter = cardboardCountdownText.DOFade(1f, 1f);
            
            fadeOutCounter = cardboardCountdownText.DOFade(0f, 1f).SetDelay(cardboardNotifyDuration - 1);
            fadeOutText = tutorialTextField.DOFade(0f, 1f).SetDelay(cardboardNotifyDuration - 1);
            
            fadeIn = cardboardIcon.DOFade(1f, 1f);
            fadeOutCounter = cardboardIcon.DOFade(0f, 1f).SetDelay(cardboardNotifyDuration - 1);

            cardboardNotifyProgress.material.SetFloat(cardboardNotifyProgressProperty, 1f);
            progressIn = cardboardNotifyProgress.material.DOFloat(0f, cardboardNotifyProgressProperty, cardboardNotifyDuration - 1).SetDelay(1f);
            yield return new WaitForSeconds(cardboardNotifyDuration);
        }
        
        yield return null;

        //Switch to new Camera perspective
        mediaPlayerMaterial.SetFloat("_Cut", 0f);

        // Only now do the destination cameras take over, and the tutorial UI is hidden.
        SetCameras(useVRCam);
        SetUIElementStates(false);

        yield return null;

        //Turn on transition loader again
        loaderAnimation.gameObject.SetActive(true);
        loaderAnimation.Play();
        
         if(callback != null) callback();
    }

    /// <summary>
    /// Shows each value from cardboardNotifyDuration down to 0 once per second, so 6 gives seven
    /// values.
    /// </summary>
    IEnumerator DoCountDown()
    {
        var count = cardboardNotifyDuration;

        while(count >= 0)
        {
            cardboardCountdownText.text = Mathf.Ceil(count).ToString();
            count--;
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// VR destinations wait 2.5 s and others 0.5 s before input is unlocked and the overlay is
    /// destroyed.
    /// </summary>
    IEnumerator UnlockInputAndDestroySelf()
    {
        var duration = 0.5f;
        switch(sceneType)
        {
            case SceneLoadType.ToSafariVR:
            case SceneLoadType.ToSafariVRTutorial:
            case SceneLoadType.ToMenuVRNormal:
            case SceneLoadType.ToMenuVRTutorial:
                duration = 2.5f;
                break;
        }

        yield return new WaitForSeconds(duration);

        StopCoroutine("LockUserInput");
        yield return null;    

        SetUIRaycastersState(true);

        Destroy(gameObject);
    }

    /// <summary>
    /// Disables UI raycasting every frame, so raycasters in a newly loaded scene are also caught,
    /// until stopped by name.
    /// </summary>
    IEnumerator LockUserInput()
    {
        while(true)
        {
            SetUIRaycastersState(false);
            yield return null;
        }
    }

    /// <summary>
    /// Locks GazeCaster when state is false and unlocks it when true, toggles every
    /// GraphicRaycaster found, and sets ButtonLocked on a TALROVANOverlayUI when one exists.
    /// </summary>
    void SetUIRaycastersState(bool state)
    {
        GazeCaster.SetLockState(!state);

        var graphicRays = FindObjectsOfType<GraphicRaycaster>();
        foreach(var gr in graphicRays)
        {
            gr.enabled = state;
        }

        var talrovanUI = FindObjectOfType<TALROVANOverlayUI>();
        if(talrovanUI != null)
        {
            talrovanUI.ButtonLocked = !state;
        }
    }

    /// <summary>
    /// Each FireEvent method looks up the ITransitionEventListener implementations at call time and
    /// invokes one notification on each.
    /// </summary>
    void FireEvent_StartFadeIn()
    {
        var targets = GameObjectExtention.FindObjectsByInterface<ITransitionEventListener>();
        
        foreach(var target in targets)
        {
            target.StartFadeIn();
        }
    }

    void FireEvent_EndFadeIn()
    {
        var targets = GameObjectExtention.FindObjectsByInterface<ITransitionEventListener>();
        
        foreach(var target in targets)
        {
            target.EndFadeIn();
        }
    }

    void FireEvent_StartFadeOut()
    {
        var targets = GameObjectExtention.FindObjectsByInterface<ITransitionEventListener>();
        
        foreach(var target in targets)
        {
            target.StartFadeOut();
        }
    }

    void FireEvent_EndFadeOut()
    {
        var targets = GameObjectExtention.FindObjectsByInterface<ITransitionEventListener>();
        
        foreach(var target in targets)
        {
            target.EndFadeOut();
        }
    }

    /// <summary>
    /// Parameterless callback type; lambdas and Signal.Dispatch method groups both fit it.
    /// </summary>
    public delegate void SignalCallback();
}
