/*
 * On FinishTransitionOutSignal, tells the scene's ARTarget that the transition is done and
 * triggers every ButtonInAnimation. These are the counterpart of the out-animations in
 * ARView.HideUI.
 */
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.mediation.impl;
using DG.Tweening;

public class InitializeARCommand : Command
{
    public InitializeARCommand() { }

    public override void Execute()
    {
        ARTarget arTargetReference = GameObject.FindObjectOfType<ARTarget>();
        if (arTargetReference != null)
        {
            arTargetReference.OnTransitionDone();
        }

        var buttons = GameObject.FindObjectsOfType<ButtonInAnimation>();
        foreach (var button in buttons)
        {
            button.Trigger();
        }
    }
}
