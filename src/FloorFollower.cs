using UnityEngine;

public class FloorFollower : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
		RaycastHit hit;
		// Casts down from 4 units above, so ground slightly above the object is still found.
		if (Physics.Raycast(transform.position + new Vector3(0, 4, 0), -Vector3.up, out hit)) {
			// Sinks the object 1 unit below the hit point; with no hit, it keeps its position.
			transform.position = hit.point + new Vector3(0, -1f, 0);
		}
	}
}
