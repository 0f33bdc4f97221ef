/*
 * Turns this object toward a random orientation picked on each Space release, through a
 * SmoothQuaternion, and draws the target's forward and up axes as debug rays.
 */
using UnityEngine;

public class SmoothQuaternionTest : MonoBehaviour {

	SmoothQuaternion smoothQuaternion;
	
	public float accelerationSpeed = 100f;
	public float maxSpeed = 100f;
	public float deaccelerateSpeed = 1f;

	Vector3 randomEuler = Vector3.zero;
	// Use this for initialization
	void Start ()
	{
		smoothQuaternion = new SmoothQuaternion(Quaternion.identity, accelerationSpeed, maxSpeed, deaccelerateSpeed);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Copied every frame so inspector changes take effect while playing.
		smoothQuaternion.accelerationSpeed = accelerationSpeed;
		smoothQuaternion.maxSpeed = maxSpeed;
		smoothQuaternion.deaccelerateSpeed = deaccelerateSpeed;

		if (Input.GetKeyUp(KeyCode.Space))
		{
			randomEuler = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
		}

		Quaternion target = Quaternion.Euler(randomEuler);

		Debug.DrawRay(transform.position, target * Vector3.forward * 1.5f, Color.green);
		Debug.DrawRay(transform.position, target * Vector3.up * 0.75f, Color.blue);

		transform.rotation = smoothQuaternion.MoveToTarget(target, Time.deltaTime);
	}
}
