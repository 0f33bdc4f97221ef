// Stand-in for Unity's engine (UnityEngine): scene loading, AsyncOperation, Resources and the assets it loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Scene loading is deferred: LoadScene and LoadSceneAsync only record the name and a fresh
	/// AsyncOperation. CompletePendingLoad later destroys scene objects, sets the active scene,
	/// raises sceneLoaded and marks the operation done. Resources.Load looks in registered prefabs,
	/// then its cache, then files under Resources beside the program. It reads text files as
	/// TextAsset and .asset JSON into ScriptableObject fields.
	/// </summary>
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public bool isLoaded { get; internal set; }
	}

	public static class SceneManager
	{
		internal static List<string> buildScenes = new List<string>();
		static Scene active = new Scene { name = "", buildIndex = -1 };
		static string pending;
		static AsyncOperation pendingOperation;

		/// <summary>Runs once a load completed and the new scene is active; the host builds the scene's objects here.</summary>
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static int sceneCountInBuildSettings { get { return buildScenes.Count; } }

		public static Scene GetActiveScene() { return active; }

		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

		public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(buildScenes[sceneBuildIndex]); }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			pending = sceneName;
			return pendingOperation = new AsyncOperation();
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(buildScenes[sceneBuildIndex]); }

		internal static void CompletePendingLoad()
		{
			if (pending == null) return;
			string name = pending;
			AsyncOperation op = pendingOperation;
			pending = null;
			Engine.DestroySceneObjects();
			active = new Scene { name = name, buildIndex = buildScenes.IndexOf(name), isLoaded = true };
			Time.LevelLoaded();
			sceneLoaded?.Invoke(active, LoadSceneMode.Single);
			op.isDone = true;
			op.progress = 1f;
		}

		internal static void ResetState()
		{
			buildScenes = new List<string>();
			active = new Scene { name = "", buildIndex = -1 };
			pending = null;
			sceneLoaded = null;
		}
	}
}

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		/// <summary>
		/// No Awake or OnEnable runs here, unlike Unity's CreateInstance, which calls both on the
		/// new object.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	/// <summary>Assets under the Resources folder beside the running program; prefabs the host registered.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static void Register(string path, Object asset) { registered[path] = asset; }

		internal static void ResetState() { loaded.Clear(); registered.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			if (registered.TryGetValue(path, out Object asset) || loaded.TryGetValue(path, out asset))
				return type.IsInstanceOfType(asset) ? asset : null;
			string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
				? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").FirstOrDefault()
				: null;
			if (file == null) return null;
			asset = LoadFile(path, file);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var found = new List<T>();
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
					rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
					if (Load(rel, typeof(T)) is T t) found.Add(t);
				}
			foreach (var r in registered)
				if ((path == "" || r.Key.StartsWith(path)) && r.Value is T t && !found.Contains(t)) found.Add(t);
			return found.ToArray();
		}

		/// <summary>
		/// Nothing is unloaded here and the operation comes back already done, while Unity frees
		/// assets no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

		static Object LoadFile(string path, string file)
		{
			Object asset;
			// Only .txt and .json become a TextAsset, and any other file but .asset gives null,
			// whereas Unity also reads .bytes, .csv, .xml and more as TextAsset.
			if (file.EndsWith(".txt") || file.EndsWith(".json"))
				asset = new TextAsset { text = File.ReadAllText(file) };
			else if (file.EndsWith(".asset"))
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				{
					string script = doc.RootElement.GetProperty("m_Script").GetString();
					Type type = FindType(script);
					asset = ScriptableObject.CreateInstance(type);
					asset.name = Path.GetFileNameWithoutExtension(file);
					loaded[path] = asset;
					foreach (JsonProperty p in doc.RootElement.EnumerateObject())
						if (p.Name != "m_Script") SetMember(asset, p.Name, p.Value);
					return asset;
				}
			}
			else asset = null;
			if (asset != null) asset.name = Path.GetFileNameWithoutExtension(file);
			return loaded[path] = asset;
		}

		static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
				?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes()).First(t => t.Name == name);
		}

		static void SetMember(object target, string name, JsonElement value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) { f.SetValue(target, Read(value, f.FieldType)); return; }
			}
			// A JSON member with no matching field throws here, while Unity skips serialized data
			// that matches no field.
			throw new MissingFieldException(target.GetType().Name, name);
		}

		static object Read(JsonElement value, Type type)
		{
			if (value.ValueKind == JsonValueKind.Null) return null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				string path = value.GetString();
				Object asset = Load(path, type);
				// Unity would leave such a reference null instead of making a placeholder.
				if (asset == null)
				{
					// Missing art: a blank placeholder of the field's type, named like the file it stands for.
					asset = (Object)Activator.CreateInstance(type == typeof(Object) ? typeof(TextAsset) : type, true);
					asset.name = Path.GetFileName(path);
					loaded[path] = asset;
				}
				return asset;
			}
			if (type == typeof(string)) return value.GetString();
			if (type == typeof(bool)) return value.GetBoolean();
			if (type.IsEnum) return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt32());
			if (type.IsPrimitive) return Convert.ChangeType(value.GetDouble(), type);
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = value.EnumerateArray().Select(e => Read(e, element)).ToList();
				return Engine.Convert(items, type);
			}
			object obj = Activator.CreateInstance(type, true);
			foreach (JsonProperty p in value.EnumerateObject())
			{
				FieldInfo f = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) f.SetValue(obj, Read(p.Value, f.FieldType));
			}
			return obj;
		}
	}
}
