/*
 * Sets the camera rig's mode from the injected load type: either 360 safari load picks Cam360,
 * either VR load picks CamVR, and any other type or a missing rig changes nothing.
 */
using strange.extensions.command.impl;
using UnityEngine;

public class InitializeDinoSafariCommand : Command
{
	public override void Execute()
	{
		TALROVANCamRig cameraRig = GameObject.FindObjectOfType<TALROVANCamRig>();
		if (cameraRig != null)
		{
			switch (TransitionData.LoadType)
			{
			case SceneLoadType.ToSafari360:
			case SceneLoadType.ToSafari360Tutorial:
			{
				cameraRig.SetCameraMode(CameraMode.Cam360);
				break;
			}

			case SceneLoadType.ToSafariVR:
			case SceneLoadType.ToSafariVRTutorial:
			{
				cameraRig.SetCameraMode(CameraMode.CamVR);
				break;
			}
			}
		}
	}
	[Inject]
    public TransitionData TransitionData {get;set;}

}
