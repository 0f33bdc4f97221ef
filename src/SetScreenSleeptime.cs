using UnityEngine;

public class SetScreenSleeptime : MonoBehaviour
{

	void Awake ()
	{
		// The screen never dims while the app runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
}
