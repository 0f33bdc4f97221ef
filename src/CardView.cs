using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

/// <summary>
/// Card in the 2D menu; CardTapSignal fires when its button is clicked.
/// </summary>
public class CardView : View
{
    [SerializeField]
    private Button button;

    public readonly Signal CardTapSignal = new Signal();

    protected override void Start()
    {
        base.Start();
        this.button.onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnButtonClicked));
    }

    private void OnButtonClicked()
    {
        this.CardTapSignal.Dispatch();
    }
}
