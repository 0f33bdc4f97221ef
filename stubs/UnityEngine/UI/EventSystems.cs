// Stand-in for Unity's engine (UnityEngine.EventSystems): EventSystem, PointerEventData, RaycastResult; RaycastAll hit-tests the UI Graphics' screen rectangles.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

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

		/// <summary>
		/// Hits each active Graphic under a Canvas with an enabled GraphicRaycaster whose corners hold
		/// the position on the screen: a world-space canvas projects them with its camera, or
		/// Camera.main, an overlay canvas takes them as pixels.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			var corners = new Vector3[4];
			foreach (Graphic graphic in FindObjectsOfType<Graphic>())
			{
				Canvas canvas = graphic.GetComponentInParent<Canvas>();
				GraphicRaycaster raycaster = canvas != null ? canvas.GetComponent<GraphicRaycaster>() : null;
				var rect = graphic.transform as RectTransform;
				if (!graphic.isActiveAndEnabled || rect == null || raycaster == null || !raycaster.isActiveAndEnabled) continue;
				bool overlay = canvas.renderMode == RenderMode.ScreenSpaceOverlay;
				Camera cam = overlay ? null : canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
				if (!overlay && cam == null) continue;
				rect.GetWorldCorners(corners);
				if (!overlay)
					for (int i = 0; i < 4; i++) corners[i] = cam.WorldToScreenPoint(corners[i]);
				if (!overlay && corners.Any(c => c.z <= 0f) || !Contains(corners, eventData.position)) continue;
				float distance = overlay ? 0f : Vector3.Distance(cam.transform.position, rect.position);
				raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject, distance = distance });
			}
		}

		/// <summary>True when the point is on the same side of all four edges of the screen quad.</summary>
		private static bool Contains(Vector3[] quad, Vector2 point)
		{
			float side = 0f;
			for (int i = 0; i < 4; i++)
			{
				Vector3 a = quad[i], b = quad[(i + 1) % 4];
				float cross = (b.x - a.x) * (point.y - a.y) - (b.y - a.y) * (point.x - a.x);
				if (cross * side < 0f) return false;
				if (cross != 0f) side = cross;
			}
			return true;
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
