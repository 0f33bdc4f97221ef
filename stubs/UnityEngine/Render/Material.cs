// Stand-in for Unity's engine (UnityEngine): Material (properties in dictionaries) and Shader.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		protected Shader() { }

		/// <summary>No shaders are compiled here, so any name gives a shader of that name.</summary>
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, float> floats = new Dictionary<string, float>();
		private Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Shader shader { get; set; }

		protected Material() { }

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		/// <summary>A copy with the source's shader, name and property values.</summary>
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		/// <summary>
		/// Fixed at 1 here; Unity gives the pass count of the shader.
		/// </summary>
		public int passCount { get { return 1; } }

		/// <summary>
		/// Always true and sets up nothing here; Unity readies that pass for drawing and can return
		/// false.
		/// </summary>
		public bool SetPass(int pass) { return true; }

		public void SetFloat(string name, float value) { floats[name] = value; }

		public float GetFloat(string name)
		{
			float value;
			return floats.TryGetValue(name, out value) ? value : 0f;
		}

		public void SetColor(string name, Color value) { colors[name] = value; }

		public Color GetColor(string name)
		{
			Color value;
			return colors.TryGetValue(name, out value) ? value : default(Color);
		}

		public void SetVector(string name, Vector4 value) { vectors[name] = value; }

		public Vector4 GetVector(string name)
		{
			Vector4 value;
			return vectors.TryGetValue(name, out value) ? value : default(Vector4);
		}

		public void SetTexture(string name, Texture value) { textures[name] = value; }

		public Texture GetTexture(string name)
		{
			Texture value;
			return textures.TryGetValue(name, out value) ? value : null;
		}
	}
}
