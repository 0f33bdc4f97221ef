/*
 * Demo of SmoothFloat, SmoothVector3 and SmoothQuaternion: a click sets targets, Update advances
 * each smoother, and OnGUI draws a box for each value.
 */
using UnityEngine;

public class SmoothValuesTest : MonoBehaviour {

	// Source
	SmoothFloat sFloat;
	SmoothVector3 sVector3;
	SmoothQuaternion sQuaternion;

	// Avars
	float floatPos;
	Vector3 vectorPos;
	Quaternion quaterionRot;
	Vector2 mouseDown;
	float targetAngle;

	// Settings
	public float deaccelerateLerpSpeed = 1;
	public float accelerationSpeed = 1;
	public float maxSpeed = 100f;

	void Start ()
	{
		sFloat = new SmoothFloat(50, accelerationSpeed, maxSpeed, deaccelerateLerpSpeed);
		sVector3 = new SmoothVector3(new Vector3(50, 0f , 0f), accelerationSpeed, maxSpeed, deaccelerateLerpSpeed);
		sQuaternion = new SmoothQuaternion(Quaternion.identity, accelerationSpeed, maxSpeed, deaccelerateLerpSpeed);
	}

	void Update ()
	{
		floatPos = sFloat.MoveToTarget(mouseDown.x, Time.deltaTime);
		// The Vector2 target becomes a Vector3 with z 0.
		vectorPos = sVector3.MoveToTarget(mouseDown, Time.deltaTime);
		quaterionRot = sQuaternion.MoveToTarget(Quaternion.Euler(0f, 0f, targetAngle), Time.deltaTime);
	}

	void OnGUI ()
	{
		const int textHeight = 4;
		// With textHeight 4 on an 800-pixel-high screen the band is 200 - 100 = 100 pixels tall,
		// spanning y 50 to 150.
		float height = Screen.height / textHeight - 100;
		float width = Screen.width + 20;

		Rect rect = new Rect(-10, 50, width, height);
		GUI.color = new Color(1, 1, 1, 0.25f);
		GUI.Box(rect, string.Empty);
		GUI.color = Color.white;

		GUI.Box(new Rect(floatPos - 50, rect.center.y - 50 , 100, 100), "Floot");
		GUI.Box(new Rect(vectorPos.x - 50, vectorPos.y - 50 , 100, 100), "Vector");


		Matrix4x4 prev = GUI.matrix;
		Vector2 point = new Vector2(Screen.width / 2f, Screen.height * 0.666f);
		// Rotating GUI.matrix turns only the next box; restoring prev keeps later GUI drawing
		// unrotated.
		GUIUtility.RotateAroundPivot(quaterionRot.eulerAngles.z + 180, point);
		GUI.Box(new Rect(point.x - 10 , point.y - 10 , Screen.width * 0.4f,  20), "Quaternion");
		GUI.matrix = prev;



		if (Input.GetMouseButtonUp(0))
		{
			// Mouse y is flipped into GUI's top-down space; targetAngle points from the click
			// toward the pivot, so a click directly left of it gives diff (positive, 0) and 0
			// degrees.
			mouseDown = Input.mousePosition;
			mouseDown.y = Screen.height - mouseDown.y;

			Vector2 diff = point - mouseDown;
			targetAngle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		}
	}
}
