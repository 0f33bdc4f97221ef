using UnityEngine;
using System.Collections;
using System;
using strange.extensions.signal.impl;

/// <summary>
/// Focus timing for one gaze target. focusTimer fills while focused and GazeInSignal fires when it
/// reaches MaxFocusTime; after focus is lost the timer drains at twice that rate.
/// </summary>
public class GazeListener : MonoBehaviour
{
    /// <summary> Indicates the action of taking focus. VR-specific, it's the center eye of the screen that's taking focus. </summary>
    public readonly Signal TakeFocusSignal = new Signal();
    /// <summary> Fired once the focus has been held for the maximum focus time. </summary>
    public readonly Signal GazeInSignal = new Signal();
    /// <summary> Indicates the action of losing focus. VR-specific, it's the center eye of the screen that's gazing in/out. </summary>
    public readonly Signal GazeOutSignal = new Signal();
    /// <summary> Indicates that neither this listener nor any of its active child listeners has focus anymore. </summary>
    public readonly Signal GazeOutRecursiveSignal = new Signal();


    [SerializeField, Range(0f, 5f)]
    private float MaxFocusTime = 1f;

    [SerializeField, Tooltip("GazeAndHold is the VR equivalent of 'Keypress-hold', firing signals with a constant interval, allowing quick-navigating for example.")]
    private bool GazeAndHold;


    [SerializeField]
    private bool changeCursorOnFocus = true;


    public bool Interactable = true;

    public bool IsFocusing { get; private set; }
    
    public float FocusPercentage
    {
        get
        {
            // Avoids dividing by zero; otherwise the value runs 0..1.
            if (MaxFocusTime == 0)
                return 0f;
            
            return focusTimer / MaxFocusTime;
        }
    }

    public bool ChangeCursorOnFocus
    {
        get
        {
            return changeCursorOnFocus;
        }
    }


    private bool decrementFocusTimer;
    private float focusTimer;

    private bool signalFired = false;


    private GazeListener[] childListeners;


    private void Start()
    {
        // Includes inactive children, and this listener itself, so the wait below also lasts while
        // this listener has focus.
        childListeners = gameObject.GetComponentsInChildren<GazeListener>(true);
    }


    public void TakeFocus()
    {
        // With GazeAndHold, a TakeFocus while still focused and the timer drains after firing is
        // ignored, so the drain is not stopped. Held focus then refills and fires again: with
        // MaxFocusTime 1 the first fire comes at 1 s, then every 1.5 s.
        if (GazeAndHold && decrementFocusTimer && IsFocusing)
            return;

        // TakeFocusSignal fires only on the transition into focus, not on every call.
        if (!IsFocusing)
            TakeFocusSignal.Dispatch();

        IsFocusing = true;
        decrementFocusTimer = false;

        StartCoroutine(WaitForChildrenUnfocus());

    }

    private IEnumerator WaitForChildrenUnfocus()
    {
        // A little delay otherwise OnGazeOut will dispatch straight away
        yield return new WaitForSeconds(0.3f);

        while (CheckChildListenerStatus())
        {
            yield return null;
        }

        yield return null;

        // Focus came back during the last frame, so no recursive gaze out.
        if (IsFocusing)
            yield break;
        
        GazeOutRecursiveSignal.Dispatch();
    }


    public void LooseFocus()
    {
        IsFocusing = false;
        decrementFocusTimer = true;
        // Reset so the next focus can fire GazeInSignal again.
        signalFired = false;

        GazeOutSignal.Dispatch();
    }


    private void Update()
    {
        if (decrementFocusTimer)
        {
            focusTimer = Mathf.Max(0, focusTimer - Time.deltaTime * 2);

            // Exact zero is reached because of the clamp above; the equality below relies on the
            // Min clamp the same way.
            if (focusTimer == 0)
            {
                decrementFocusTimer = false;
                signalFired = false;
            }
        }
        else if (IsFocusing)
        {
            focusTimer = Mathf.Min(MaxFocusTime, focusTimer + Time.deltaTime);

            if (!signalFired && focusTimer == MaxFocusTime)
            {
                GazeInSignal.Dispatch();
                signalFired = true;

                if (GazeAndHold)
                    decrementFocusTimer = true;
            }
        }
    }




    /// <summary>
    /// Checks whether any enabled and active child (parented) GazeListener still has focus.
    /// </summary>
    /// <returns>True if there's any focus left</returns>
    private bool CheckChildListenerStatus()
    {
        foreach (GazeListener listener in childListeners)
        {
            if (listener == null)
                continue;

            if (!listener.enabled)
                continue;

            if (!listener.gameObject.activeInHierarchy)
                continue;

            if (listener.IsFocusing)
                return true;
        }

        return false;
    }


}
