using UnityEngine;
/// <summary>
/// Script overrides default material and mesh renderer.
/// </summary>
[RequireComponent(typeof(GazeListener))]
public class VRMenuButton : MonoBehaviour 
{
	[SerializeField] private Texture defaultTexture;
	[SerializeField] private Texture hoverTexture;

	private GazeListener listener;
	private MeshRenderer meshRenderer;

	private void Awake () 
	{
		listener = GetComponent<GazeListener>();
		listener.TakeFocusSignal.AddListener(OnTakeFocus);
		listener.GazeOutSignal.AddListener(OnGazeOut);

		meshRenderer = GetComponent<MeshRenderer>();
		// Renderer.material works on this renderer's own material instance, so the texture swaps
		// don't touch other objects sharing the asset.
		meshRenderer.material.mainTexture = defaultTexture;
	}
	
	/// <summary>
	/// Call this event when button is ready to be used.
	/// Looks like the button is pressed.
	/// </summary>
	private void OnTakeFocus ()
	{
		meshRenderer.material.mainTexture = hoverTexture;
	}

	private void OnGazeOut ()
	{
		meshRenderer.material.mainTexture = defaultTexture;
	}
}
