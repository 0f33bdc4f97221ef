/*
 * Runs the intro screen. On the first load in a session it shows a splash that the performance
 * benchmark dismisses: the splash fades out when the benchmark finishes and vanishes at once when
 * it is skipped. Each of two buttons picks a menu scene and copies that choice's colors into a
 * shared button material. It then fades out the ambience, fades in a load screen, loads the scene,
 * and fades the load screen back out before destroying it. Credits fade in and out on demand.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroView : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup splashScreen;

    [SerializeField]
    private CanvasGroup loadScreen;

    [SerializeField]
    private CanvasGroup creditsScreen;

    [SerializeField]
    private PerformanceBenchmark performanceBenchmark;

    [SerializeField]
    private float fadeTime = 0.9f;

    [SerializeField]
    private Material buttonTargetMaterial;

    [SerializeField]
    private Material sourceMaterialDinos;

    [SerializeField]
    private Material sourceMaterialHamsters;

    /// <summary>
    /// Being static, the flag outlasts scene loads, so returning to this scene skips the splash and
    /// the benchmark listeners.
    /// </summary>
    private static bool firstTimeThisSession = true;

    private bool choiceWasMade;

    private bool locked;

    private AudioSource ambience;

    private void Awake()
    {
        // The load screen is marked to survive scene loads, so the fade-out after LoadScene can
        // still run on it.
        DontDestroyOnLoad(this.loadScreen.gameObject);
        this.loadScreen.gameObject.SetActive(false);
        if (firstTimeThisSession)
        {
            this.performanceBenchmark.BenchmarkDoneSignal.AddListener(new Action(this.OnBenchmarkDone));
            this.performanceBenchmark.BenchmarkSkippedSignal.AddListener(new Action(this.OnBenchmarkSkipped));
            this.splashScreen.gameObject.SetActive(true);
            firstTimeThisSession = false;
        }
        else
        {
            this.splashScreen.gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        this.ambience = base.GetComponentInChildren<AudioSource>();
        if (this.ambience != null)
        {
            // Keeps the authored volume as the fade target, starting from silence and rising as
            // playback begins after one second.
            float volume = this.ambience.volume;
            this.ambience.volume = 0f;
            this.ambience.DOFade(volume, 1.5f).SetDelay(1f);
            this.ambience.PlayDelayed(1f);
        }
    }

    public void OnBtnDinoApp()
    {
        this.choiceWasMade = true;
        this.SetButtonMaterial(this.sourceMaterialDinos);
        this.HandleTransition("Menu2D");
    }

    public void OnBtnHamsterApp()
    {
        this.choiceWasMade = true;
        this.SetButtonMaterial(this.sourceMaterialHamsters);
        this.HandleTransition("MenuHamsters");
    }

    private void SetButtonMaterial(Material targetValues)
    {
        if (this.buttonTargetMaterial != null && targetValues != null)
        {
            // Copies three named color properties into the shared material, so every renderer
            // using it takes on the chosen app's colors.
            this.buttonTargetMaterial.SetColor("_Color", targetValues.GetColor("_Color"));
            this.buttonTargetMaterial.SetColor("_HighliteColor", targetValues.GetColor("_HighliteColor"));
            this.buttonTargetMaterial.SetColor("_BorderColor", targetValues.GetColor("_BorderColor"));
        }
    }

    public void ShowCredits()
    {
        // The lock blocks a second ShowCredits until the fade-in completes, and HideCredits does
        // not check it.
        if (this.locked)
        {
            return;
        }
        this.locked = true;
        this.creditsScreen.alpha = 0f;
        this.creditsScreen.gameObject.SetActive(true);
        this.creditsScreen.DOFade(1f, this.fadeTime).OnComplete(delegate
        {
            this.locked = false;
        });
    }

    public void HideCredits()
    {
        this.creditsScreen.DOFade(0f, this.fadeTime).OnComplete(delegate
        {
            this.creditsScreen.gameObject.SetActive(false);
        });
    }

    private void OnBenchmarkSkipped()
    {
        this.HideSplashScreen(true);
    }

    private void OnBenchmarkDone()
    {
        this.HideSplashScreen(false);
    }

    private void HideSplashScreen(bool instant)
    {
        if (instant)
        {
            this.splashScreen.gameObject.SetActive(false);
        }
        else
        {
            this.splashScreen.DOFade(0f, this.fadeTime).OnComplete(delegate
            {
                this.splashScreen.gameObject.SetActive(false);
            });
        }
    }

    private void HandleTransition(string sceneName)
    {
        this.FadeAudio();
        this.loadScreen.alpha = 0f;
        this.loadScreen.gameObject.SetActive(true);
        // The scene loads only once the load screen is fully opaque, which hides the switch; the
        // nested fade then reveals the new scene.
        this.loadScreen.DOFade(1f, this.fadeTime).OnComplete(delegate
        {
            SceneManager.LoadScene(sceneName);
            this.loadScreen.DOFade(0f, this.fadeTime).OnComplete(delegate
            {
                UnityEngine.Object.Destroy(this.loadScreen.gameObject);
            });
        });
    }

    private void FadeAudio()
    {
        if (this.ambience != null)
        {
            // Kills the start fade-in first, so it cannot keep raising the volume while this fades
            // to zero over 0.65 seconds.
            this.ambience.DOKill(false);
            this.ambience.DOFade(0f, 0.65f);
        }
    }
}
