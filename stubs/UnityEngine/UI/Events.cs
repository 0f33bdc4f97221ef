// Stand-in for Unity's engine (UnityEngine.Events): UnityAction and UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }

		public void RemoveListener(UnityAction call) { calls.RemoveAll(c => c == call); }

		/// <summary>Calls every listener in the order added; changes made during the call apply next time.</summary>
		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray()) call();
		}
	}
}
