using UnityEngine;
using strange.extensions.mediation.impl;

public class VRMenuButtonsView : View 
{
	[SerializeField] private GazeListener btnToMenu2D;

	[Inject] 
	public LoadMenuSceneSignal LoadMenuSceneSignal { get; set; }

	protected override void Awake()
	{
		base.Awake();

		// Gazing at this button opens the 2D menu in tutorial mode; the overlay button opens it in
		// normal mode.
		btnToMenu2D.GazeInSignal.AddListener( OnBtnToMenu2D );

		HookVROverlayButton();
	}

	private void OnBtnToMenu2D()
	{
		LoadMenuSceneSignal.Dispatch( new TransitionData( GetFocusedDino(), SceneLoadType.ToMenu2DTutorial ) );
	}
	
	/// <summary>
	/// Hooks the VR overlay button.
	/// </summary>
	private void HookVROverlayButton ()
	{
		TALROVANOverlayUI overlayUI = FindObjectOfType<TALROVANOverlayUI>();

		if(overlayUI != null)
		{
			// Plain assignment replaces any handler set earlier.
			overlayUI.BtnPressEvent = OnVROverlayButtonPressed;
		}
	}
	
	/// <summary>
	/// Raises the VR overlay button pressed event.
	/// Load menu scene, ready for interaction (Hotspots, or progress bar, ...).
	/// </summary>
	private void OnVROverlayButtonPressed ()
	{
		LoadMenuSceneSignal.Dispatch( new TransitionData( GetFocusedDino(), SceneLoadType.ToMenu2DNormal ) );
	}

	private Dino GetFocusedDino()
	{
		// Stays null when the scene has no WallView.
		Dino dino = null;

		WallView wallView = FindObjectOfType<WallView>();

		if(wallView != null)
		{
			dino = wallView.GetFocusedDino();
		}

		return dino;
	}
}
