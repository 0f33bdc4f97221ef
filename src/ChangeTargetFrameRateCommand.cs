/*
 * Sets Application.targetFrameRate from the load type in the injected TransitionData when
 * FinishLoadSceneSignal fires. AR loads get 25, the VR safari and VR menu loads get 60, and every
 * other load type gets 40.
 */
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.mediation.impl;
using UnityEngine.SceneManagement;

public class ChangeTargetFrameRateCommand : Command
{
    public ChangeTargetFrameRateCommand() { }

    [Inject]
    public TransitionData TransitionData { get; set; }

    public override void Execute()
    {
        switch ( TransitionData.LoadType ) {
        case SceneLoadType.AR:
        case SceneLoadType.ARNoDalrarix:
          Application.targetFrameRate = 25;
          break;

        case SceneLoadType.ToSafariVR:
        case SceneLoadType.ToSafariVRTutorial:
        case SceneLoadType.ToMenuVRNormal:
        case SceneLoadType.ToMenuVRTutorial:
          Application.targetFrameRate = 60;
          break;

        default:
          Application.targetFrameRate = 40;
          break;
        }
    }
}
