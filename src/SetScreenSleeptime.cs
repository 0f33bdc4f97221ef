using UnityEngine;

public class SetScreenSleeptime : MonoBehaviour
{

	void Awake ()
	{
		// -1 equals SleepTimeout.NeverSleep, so the screen never dims while the app runs.
		Screen.sleepTimeout = -1;
	}
}
