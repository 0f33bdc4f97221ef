/*
 * Counts taps released inside a small square in the top-right corner, and after tapCount taps with
 * no gap longer than timeoutDuration, sets IsUnlocked on every Dino loaded from Resources; the
 * object survives scene loads.
 */
using System.Collections;
using UnityEngine;

public class DebugCardUnlocker : MonoBehaviour
{
	[SerializeField]
	private float timeoutDuration = 1;

	[SerializeField]
	private int tapCount = 5;

	private int count;

	private Rect rect;

	private void Awake ()
	{
		// Both sides use Screen.width so the area stays square; y 0 is the top because Update
		// flips the mouse y.
		rect = new Rect(Screen.width * 0.9f, 0, Screen.width * 0.1f, Screen.width * 0.1f);

		DontDestroyOnLoad(gameObject);
	}

	private void Update ()
	{
		if (Input.GetMouseButtonUp(0))
		{
			Vector3 pos = Input.mousePosition;
			pos.y = Screen.height - pos.y;

			if (rect.Contains(pos))
			{
				// Restarting the timer on each hit means count clears only after timeoutDuration
				// passes with no tap in the area.
				StopCoroutine("ResetCount");
				StartCoroutine("ResetCount");

				count++;

				if (count == tapCount)
				{
					ChangeDinoLockState();
					count = 0;
				}
			}
		}
	}

	private void ChangeDinoLockState ()
	{
		Dino[] dinos = Resources.LoadAll<Dino>(string.Empty);

		foreach (Dino dino in dinos)
		{
			dino.IsUnlocked = true;
		}
	}

	private IEnumerator ResetCount ()
	{
		yield return new WaitForSeconds(timeoutDuration);

		count = 0;
	}
}
