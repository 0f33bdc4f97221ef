/*
 * Popup whose back and continue buttons each dispatch their own argument-free public signal, so
 * that listeners subscribe to the signals instead of the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;

public class BadPerformancePopupView : AbstractPopupView
{
    [SerializeField]
    private Button backButton;

    [SerializeField]
    private Button continueButton;

    public readonly Signal BackButtonClickedSignal = new Signal();

    public readonly Signal ContinueButtonClickedSignal = new Signal();

    /// <summary>
    /// The button listeners are attached in Start, and each one only forwards the click to its
    /// signal.
    /// </summary>
    private void Start()
    {
        this.backButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnBackButtonClicked));
        this.continueButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnContinueButtonClicked));
    }

    private void OnContinueButtonClicked()
    {
        this.ContinueButtonClickedSignal.Dispatch();
    }

    private void OnBackButtonClicked()
    {
        this.BackButtonClickedSignal.Dispatch();
    }
}
