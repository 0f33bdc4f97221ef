/*
 * Connects a WallCardView's gaze button to the safari scene load, sending the view's Dino with
 * ToSafariVR.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class WallCardMediator : Mediator
{
    [Inject]
    public WallCardView View { get; set; }
    
    [Inject]
    public LoadDinoSafariSceneSignal CardSafariButtonClickedSignal { get; set; }

    public override void OnRegister()
    {
        base.OnRegister();

        // The listener is added once the injected View is available at registration.
        View.ButtonGazeListener.GazeInSignal.AddListener(OnGotoSafari);
    }
    
    void OnGotoSafari()
    {
        CardSafariButtonClickedSignal.Dispatch(new TransitionData(View.Dino, SceneLoadType.ToSafariVR));
    }
}
