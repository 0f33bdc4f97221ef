/*
 * Loads the next scene in build order, wrapping to the first, after tapCount taps inside tapArea;
 * a tap outside the area clears the count, and the count also clears expireTime after counting
 * begins.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNextSceneOnMultiTap : MonoBehaviour
{
	private int count;
	public int tapCount = 3;

	// 0-1 relative to screen size
	public Rect tapArea = new Rect(0.9f, 0.9f, 0.1f, 0.1f);
	public float expireTime = 2f;

	private void Start ()
	{
		LoadNextSceneOnMultiTap[] instances = FindObjectsOfType<LoadNextSceneOnMultiTap>();

		if (instances.Length > 1)
			Destroy(this);
		else
			DontDestroyOnLoad(gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetMouseButtonUp(0))
		{
			Vector2 pos = Input.mousePosition;
			pos.y = Screen.height - pos.y;

			// tapArea is in screen fractions measured from the top; the default 0.9, 0.9, 0.1, 0.1
			// on a 1000x800 screen gives a 100x80 rect at 900, 720, the bottom-right corner.
			Rect rect = new Rect(tapArea.x * Screen.width, tapArea.y * Screen.height, tapArea.width * Screen.width, tapArea.height * Screen.height);

			if (rect.Contains(pos))
			{
				// The expiry timer starts only with the first tap, so the window is measured from
				// it, not from the latest tap.
				if (count == 0)
					StartCoroutine(ResetCount());

				count++;

				if (count >= tapCount)
				{
					count = 0;
					SceneManager.LoadScene((SceneManager.GetActiveScene().buildIndex + 1) % SceneManager.sceneCountInBuildSettings);
				}
			}
			else
			{
				count = 0;
			}
		}
	}

	IEnumerator ResetCount ()
	{
		yield return new WaitForSeconds(expireTime);

		count = 0;
	}
}
