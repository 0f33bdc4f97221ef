// Stand-in for Unity's engine (UnityEngine): Projector, TextMesh and RenderSettings.
namespace UnityEngine
{
	public class Projector : Behaviour
	{
		protected Projector() { }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
		public Color color { get; set; } = Color.white;

		protected TextMesh() { }
	}

	public static class RenderSettings
	{
		public static Color fogColor { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }

		static RenderSettings() { ResetState(); }

		internal static void ResetState()
		{
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogStartDistance = 0f;
			fogEndDistance = 300f;
		}
	}
}
