// Stand-in for Unity's engine (UnityEngine): Texture, Texture2D, RenderTexture, Sprite and texture enums.
namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public enum RenderTextureFormat { Default = 7 }

	public class Texture : Object
	{
		protected int texWidth;
		protected int texHeight;

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }

		protected Texture() { }

		public virtual int width { get { return texWidth; } }
		public virtual int height { get { return texHeight; } }
	}

	public class Texture2D : Texture
	{
		private Color[] pixels = new Color[0];

		protected Texture2D() { }

		public Texture2D(int width, int height)
		{
			texWidth = width;
			texHeight = height;
			pixels = new Color[width * height];
		}

		/// <summary>
		/// Stores at y*width+x unchecked, so an out-of-range x lands on another row or throws,
		/// where Unity clamps or repeats it by wrapMode.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { pixels[y * texWidth + x] = color; }

		/// <summary>Uploads to the GPU in Unity; nothing to do here.</summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}

	public class RenderTexture : Texture
	{
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		protected RenderTexture() { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			texWidth = width;
			texHeight = height;
			this.depth = depth;
			this.format = format;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }

		protected Sprite() { }
	}
}
