using System.Collections;
using UnityEngine;

namespace Dalreto.RoutineRunner
{
	/// <summary>
	/// Runs coroutines for objects that are not MonoBehaviours, such as commands.
	/// </summary>
	public interface IRoutineRunner
	{
		Coroutine StartRoutine(IEnumerator routine);
	}
}
