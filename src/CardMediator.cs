/*
 * Relays a card view's tap as the shared CardClickedSignal and passes the view along, so that a
 * single listener can tell the cards apart.
 */
using UnityEngine;
using Dalreto.Framework;
using strange.extensions.mediation.impl;

public class CardMediator : Mediator
{
    [Inject]
    public CardView View { get; set; }

    [Inject]
    public CardClickedSignal CardClickedSignal { get; set; }

    public override void OnRegister()
    {
        base.OnRegister();
        View.CardTapSignal.AddListener(OnCardClicked);
    }

    private void OnCardClicked()
    {
        this.CardClickedSignal.Dispatch(View);
    }
}
