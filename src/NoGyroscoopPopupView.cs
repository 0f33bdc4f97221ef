using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;

/// <summary>
/// Popup telling the device has no gyroscope, with a back button exposed as a signal.
/// </summary>
public class NoGyroscoopPopupView : AbstractPopupView
{
    [SerializeField]
    private Button backButton;

    public readonly Signal BackButtonClickedSignal = new Signal();

    private void Start()
    {
        this.backButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnBackButtonClicked));
    }

    private void OnBackButtonClicked()
    {
        this.BackButtonClickedSignal.Dispatch();
    }
}
