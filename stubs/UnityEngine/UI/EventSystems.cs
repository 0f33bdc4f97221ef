// Stand-in for Unity's engine (UnityEngine.EventSystems): EventSystem, PointerEventData, RaycastResult; no UI is hit since nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

		protected EventSystem() { }

		/// <summary>The first enabled EventSystem, or null.</summary>
		public static EventSystem current
		{
			get { return enabledSystems.Count > 0 ? enabledSystems[0] : null; }
		}

		private void OnEnable() { enabledSystems.Add(this); }

		private void OnDisable() { enabledSystems.Remove(this); }

		/// <summary>Nothing is rendered, so no UI element is ever under the pointer.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		internal static void ResetState() { enabledSystems.Clear(); }
	}

	public class PointerEventData
	{
		public Vector2 position { get; set; }

		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public float distance;
	}
}
