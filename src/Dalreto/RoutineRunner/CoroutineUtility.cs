using System.Collections;
using UnityEngine;

namespace Dalreto.RoutineRunner
{
	/// <summary>
	/// Runs routines on a GameObject of its own that survives scene loads.
	/// </summary>
	public class CoroutineUtility : IRoutineRunner
	{
		private RoutineHost host;

		public Coroutine StartRoutine(IEnumerator routine)
		{
			if (host == null)
			{
				GameObject hostObject = new GameObject("CoroutineUtility");
				Object.DontDestroyOnLoad(hostObject);
				host = hostObject.AddComponent<RoutineHost>();
			}
			return host.StartCoroutine(routine);
		}

		private class RoutineHost : MonoBehaviour
		{
		}
	}
}
