/*
 * Sets up the VR menu view whenever a scene load finishes. Safari 360 loads get the 360 layout,
 * and every other load gets the standard VR menu.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using System.Collections.Generic;

public class VRMenuMediator : Mediator 
{
	[Inject] 
	public VRMenuView View { get; set; }
	[Inject] 
	public FinishLoadSceneSignal FinishLoadSceneSignal { get; set; }

	public override void OnRegister ()
	{
		base.OnRegister ();
		FinishLoadSceneSignal.AddListener(OnFinishedLoadScene);
	}

	private void OnFinishedLoadScene (TransitionData transitionData)
	{
		Dictionary<string, object> customProperties = new Dictionary<string, object>();
		customProperties.Add( "Dino", transitionData.Dino.Name );

		// Both Safari 360 load types share the 360 menu. Any other type falls to the default case.
		switch (transitionData.LoadType) 
		{
			case SceneLoadType.ToSafari360:
			case SceneLoadType.ToSafari360Tutorial:
				View.Setup360Menu();
				break;
			default:
				View.SetupVRMenu();
				break;
		}
	}

	public override void OnRemove ()
	{
		base.OnRemove ();
		// Unsubscribing here keeps the signal from calling back into a removed mediator.
		FinishLoadSceneSignal.RemoveListener(OnFinishedLoadScene);
	}
}
