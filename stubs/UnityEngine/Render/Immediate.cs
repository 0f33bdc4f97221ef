// Stand-in for Unity's engine (UnityEngine): immediate-mode drawing (GL, Graphics, GUI, GUILayout, GUIUtility, Gizmos, Event); nothing is drawn.
namespace UnityEngine
{
	public static class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void LoadPixelMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void Viewport(Rect pixelRect) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
	}

	public static class GUI
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }

		static GUI() { ResetState(); }

		internal static void ResetState()
		{
			color = Color.white;
			matrix = Matrix4x4.identity;
		}

		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		/// <summary>
		/// Gives back the argument as is; Unity returns it moved by any scrolling the user did.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text) { }
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		static Gizmos() { ResetState(); }

		internal static void ResetState() { color = Color.white; }

		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7, Layout = 8 }

	/// <summary>The IMGUI event being handled; nothing runs OnGUI here, so it stays a Layout event unless set.</summary>
	public class Event
	{
		public EventType type { get; set; }

		public static Event current { get; set; }

		static Event() { ResetState(); }

		internal static void ResetState() { current = new Event { type = EventType.Layout }; }
	}
}
