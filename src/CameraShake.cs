using UnityEngine;

/// <summary>
/// Shakes the camera.
/// </summary>
public class CameraShake : MonoBehaviour
{
	/// <summary>
	/// The camera.
	/// </summary>
	[SerializeField]
	private Camera targetCamera;

	/// <summary>
	/// The intensity.
	/// </summary>
	[SerializeField]
	private float intensity;

	/// <summary>
	/// True if shaking
	/// </summary>
	[SerializeField]
	private bool isShaking;

	/// <summary>
	/// The default rotation.
	/// </summary>
	private Quaternion defaultRotation;

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		// This is captured once. Rotation set elsewhere afterwards is overwritten every frame.
		defaultRotation = targetCamera.transform.rotation;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update ()
	{
		if (isShaking)
		{
			// The offset is drawn fresh from defaultRotation each frame, so it never accumulates.
			// With intensity 2, each axis stays within ±2 degrees.
			targetCamera.transform.rotation = defaultRotation * Quaternion.Euler(Random.insideUnitSphere * intensity);
		}
		else
		{
			// When shaking is off, the exact starting rotation is restored.
			targetCamera.transform.rotation = defaultRotation;
		}
	}
}
