/*
 * Spins the object about its local z axis at speed degrees per second, from a random start angle,
 * reversing direction half the time.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotateImage : MonoBehaviour
{
	[SerializeField]
	private float speed;


	private Vector3 rotation;


	private void Awake ()
	{
		rotation = new Vector3(0, 0, Random.Range(0f, 360f));
		transform.localEulerAngles = rotation;

		if (Random.value > 0.5f)
			speed = -speed;
	}

	private void Update ()
	{
		rotation.z += speed * Time.deltaTime;
		transform.localEulerAngles = rotation;
	}

}
