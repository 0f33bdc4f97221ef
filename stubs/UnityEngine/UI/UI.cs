// Stand-in for Unity's engine (UnityEngine.UI): Graphic, Image, Text, Button, CanvasGroup, Canvas, CanvasScaler, GraphicRaycaster.
using UnityEngine.Events;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;

		protected CanvasGroup() { }
	}

	/// <summary>
	/// Unity's RenderMode also has ScreenSpaceCamera (1); this stub has only the overlay and
	/// world-space modes.
	/// </summary>
	public enum RenderMode { ScreenSpaceOverlay = 0, WorldSpace = 2 }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float planeDistance { get; set; } = 100f;

		protected Canvas() { }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		// Graphics without a material of their own share the canvas default one, as in Unity.
		private static Material defaultMaterial;

		private Material assigned;

		public Color color { get; set; } = Color.white;

		protected Graphic() { }

		public Material material
		{
			get
			{
				if (assigned != null) return assigned;
				if (defaultMaterial == null) defaultMaterial = new Material(Shader.Find("UI/Default"));
				return defaultMaterial;
			}
			set { assigned = value; }
		}

		internal static void ResetState() { defaultMaterial = null; }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }

		protected Image() { }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = string.Empty;
		public TextAnchor alignment { get; set; }

		protected Text() { }
	}

	/// <summary>
	/// Unlike Unity's Button, which is a Selectable, this one derives from MonoBehaviour alone.
	/// </summary>
	public class Button : MonoBehaviour
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
		public bool interactable { get; set; } = true;

		protected Button() { }
	}

	public class CanvasScaler : MonoBehaviour
	{
		protected CanvasScaler() { }
	}

	public class GraphicRaycaster : MonoBehaviour
	{
		protected GraphicRaycaster() { }
	}
}
