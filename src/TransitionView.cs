/*
 * Gives the mediator a view-side handle on the persistent transition overlay. Each start or stop
 * call first locates the overlay, or instantiates it from Resources if absent, then passes one of
 * its own signal's Dispatch methods as the overlay's callback. Scene audio fades out when the
 * transition starts and fades in when it stops.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionView : View
{
    private AsyncOperation async;
    
    SafariCrossSceneTransition transitionHandler;

    /// <summary>
    /// Their Dispatch methods are handed to the overlay as callbacks; the mediator listens to both.
    /// </summary>
    public readonly Signal TransitionInFinishedSignal = new Signal();
    public readonly Signal TransitionOutFinishedSignal = new Signal();

    [SerializeField]
    float audioFadeInOutTime = 1f;

    [SerializeField]
    string transitionHandlerResourcePath = "Prefabs/TransitionPrefab";

    public void StartLoadTransition(SceneLoadType sceneType, bool isHamsterScene)
    {
        // The overlay is looked up on every call because it destroys itself after each transition.
        InitializeHandler();

        if (transitionHandler != null)
        {
            StartCoroutine(FadeAudioOut());
            transitionHandler.StartLoadTransition(sceneType, isHamsterScene, TransitionInFinishedSignal.Dispatch);
        }
    }

    public void StopLoadTransition()
    {
        InitializeHandler();

        if (transitionHandler != null)
        {
            StartCoroutine(FadeAudioIn());
            transitionHandler.StopLoadTransition(TransitionOutFinishedSignal.Dispatch);
        }
    }

    public void FinishTransitionOut()
    {
       if(transitionHandler != null)
       {
           transitionHandler.FinishTransitionOut();
       }
    }

    private void InitializeHandler()
    {
        // A surviving overlay is found here, so a stop after the scene change reaches the same
        // instance.
        transitionHandler = FindObjectOfType<SafariCrossSceneTransition>();
        
        if (transitionHandler == null)
        {
            GameObject prefab = Resources.Load<GameObject>(transitionHandlerResourcePath);
            
            if(prefab == null)
            {
                Debug.LogError("TransitionView ERROR: Prefab could not be loaded at: " + transitionHandlerResourcePath);
                // With no prefab the handler stays null, and the callers then skip both the
                // transition and the audio fade.
                return;
            }

            GameObject obj = Object.Instantiate(prefab);
            transitionHandler = obj.GetComponent<SafariCrossSceneTransition>();    
        }
    }

    IEnumerator FadeAudioOut()
    {
        float time = 0;
        // Sources are captured once; any destroyed during the fade are skipped by the null check.
        var sources = FindObjectsOfType<AudioSource>();

        while (time < audioFadeInOutTime)
        {
            // E.g. with audioFadeInOutTime 1 and time 0.5, every source gets volume 0.5.
            float volume = Mathf.Lerp(1f, 0f, time / audioFadeInOutTime);
            
            foreach(var source in sources)
            {
                if(source != null)
                    source.volume = volume;
            }

            time += Time.deltaTime;
            yield return new WaitForSeconds(0.01f);
        }

        // Guarantees silence at the end, because the loop exits before the Lerp reaches 0.
        foreach(var source in sources)
        {
            if(source != null)
                source.volume = 0;
        }
    }

    IEnumerator FadeAudioIn()
    {
        float time = 0;
        // Sources are read again after the load, so these are the new scene's sources; every one
        // still there ends at volume 1 whatever its volume was before.
        var sources = FindObjectsOfType<AudioSource>();

        while (time < audioFadeInOutTime)
        {
            float volume = Mathf.Lerp(0, 1f, time / audioFadeInOutTime);
            
            foreach(var source in sources)
            {
                if(source != null)
                    source.volume = volume;
            }

            time += Time.deltaTime;
            yield return new WaitForSeconds(0.01f);
        }

        foreach(var source in sources)
        {
            if(source != null)
                source.volume = 1;
        } 
    }
}
