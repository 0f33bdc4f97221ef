// Stand-in for Unity's engine (UnityEngine): the host side (frame loop, object lifetimes, serializer, build settings, input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>What Unity itself does for a host: runs frames, keeps objects, serializes fields, drives input.</summary>
	public static class Engine
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly Assembly stubAssembly = typeof(Object).Assembly;

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
		}

		/// <summary>Puts everything back as a fresh start: objects, time, input, prefs, assets, scenes, random seed.</summary>
		public static void Reset()
		{
			objects = new List<GameObject>();
			pendingDestroys = new List<KeyValuePair<Object, float>>();
			coroutines = new List<Coroutine>();
			invokes = new List<Invocation>();
			Time.ResetState();
			Input.ResetState();
			Screen.ResetState();
			SystemInfo.supportsGyroscope = true;
			Application.targetFrameRate = -1;
			PlayerPrefs.DeleteAll();
			Resources.ResetState();
			SceneManager.ResetState();
			LayerMask.ResetState();
			Random.ResetState();
			Physics.ResetState();
			AudioListener.ResetState();
			RenderSettings.ResetState();
			GUI.ResetState();
			Gizmos.ResetState();
			Event.ResetState();
			EventSystems.EventSystem.ResetState();
			UI.Graphic.ResetState();
			strange.extensions.context.impl.Context.ResetState();
			DG.Tweening.DOTween.ResetState();
			Vuforia.TrackerManager.ResetState();
			HedgehogTeam.EasyTouch.EasyTouch.ResetState();
			MediaPlayerCtrl.ResetState();
			Cardboard.ResetState();
		}

		/// <summary>Runs one frame of deltaTime simulated seconds.</summary>
		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			SceneManager.CompletePendingLoad();
			RunStarts();
			Physics.SimulateTriggers();
			// No FixedUpdate is ever sent, unlike Unity, which runs it on a fixed timestep ahead
			// of Update.
			foreach (Behaviour b in LiveBehaviours()) if (b.started) Call(b, "Update", null);
			RunCoroutines(false);
			foreach (Invocation i in invokes.Where(i => Time.time >= i.time).ToList())
			{
				if (i.repeat < 0) invokes.Remove(i);
				else i.time += Math.Max(i.repeat, 1e-5f);
				if (i.owner != null && i.owner.gameObject.activeInHierarchy) Call(i.owner, i.method, null);
			}
			foreach (Behaviour b in LiveBehaviours()) if (b.started) Call(b, "LateUpdate", null);
			// Nothing is drawn and OnGUI is never sent; these two camera messages, in camera depth
			// order, stand in for rendering.
			foreach (Camera cam in LiveBehaviours().OfType<Camera>().OrderBy(c => c.depth).ToList())
			{
				cam.gameObject.SendMessage("OnPreRender", null, SendMessageOptions.DontRequireReceiver);
				cam.gameObject.SendMessage("OnPostRender", null, SendMessageOptions.DontRequireReceiver);
			}
			RunCoroutines(true);
			// Due destroys are carried out only here, after the camera messages and end-of-frame
			// coroutines, while Unity destroys such objects after the Update loop, before
			// rendering.
			foreach (var d in pendingDestroys.Where(d => d.Value <= Time.time).ToList())
			{
				pendingDestroys.Remove(d);
				DestroyNow(d.Key);
			}
			Input.EndFrame();
		}

		/// <summary>Runs frames until the condition holds; false if it never did within maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 2000, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame(deltaTime);
			}
			return condition();
		}

		/// <summary>Runs frames for the given simulated seconds.</summary>
		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			float end = Time.time + seconds - deltaTime * 0.5f;
			while (Time.time < end) Frame(deltaTime);
		}

		static void RunStarts()
		{
			List<Behaviour> pending;
			while ((pending = LiveBehaviours().Where(b => !b.started).ToList()).Count > 0)
				foreach (Behaviour b in pending)
				{
					if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
					b.started = true;
					Call(b, "Start", null);
				}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToList())
				if (!co.done && co.AtEndOfFrame == endOfFrame && co.Ready) co.Step();
			coroutines.RemoveAll(c => c.done);
		}

		static List<Behaviour> LiveBehaviours()
		{
			return objects.Where(g => g.live).SelectMany(g => g.components).OfType<Behaviour>()
				.Where(b => b.enabledFlag && b.awoken && !b.destroyed).ToList();
		}

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.isAsset && !g.destroyed).ToList(); }

		internal static List<GameObject> Subtree(GameObject root)
		{
			var list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform c in list[i].transform.children) list.Add(c.gameObject);
			return list;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static Component CreateComponent(GameObject go, Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			go.components.Add(c);
			return c;
		}

		internal static void Wake(Component c)
		{
			if (!(c is Behaviour b) || b.awoken) return;
			b.awoken = true;
			Call(b, "Awake", null);
			if (b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null);
		}

		/// <summary>Sends Awake/OnEnable or OnDisable to the objects under root whose active state changed.</summary>
		internal static void Refresh(GameObject root)
		{
			foreach (GameObject g in Subtree(root))
			{
				bool active = g.activeInHierarchy;
				if (active == g.live) continue;
				g.live = active;
				foreach (Component c in g.components.ToList())
				{
					if (!(c is Behaviour b) || c.destroyed) continue;
					if (active)
					{
						if (!b.awoken) Wake(b);
						else if (b.enabledFlag) Call(b, "OnEnable", null);
					}
					else
					{
						if (b.enabledFlag && b.awoken) Call(b, "OnDisable", null);
						foreach (Coroutine co in coroutines) if (co.owner == b) co.done = true;
					}
				}
			}
		}

		internal static void QueueDestroy(Object obj, float time) { pendingDestroys.Add(new KeyValuePair<Object, float>(obj, time)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				List<GameObject> tree = Subtree(go);
				foreach (GameObject g in tree) foreach (Component c in g.components.ToList()) DestroyComponent(c);
				foreach (GameObject g in tree) { g.destroyed = true; g.live = false; objects.Remove(g); }
				Transform p = go.transform.parentTransform;
				if (p != null) p.children.Remove(go.transform);
			}
			else if (obj is Component comp)
			{
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is Behaviour b && b.awoken)
			{
				if (b.enabledFlag && c.gameObject.live) Call(b, "OnDisable", null);
				Call(b, "OnDestroy", null);
			}
			c.destroyed = true;
			foreach (Coroutine co in coroutines) if (co.owner == c) co.done = true;
			invokes.RemoveAll(i => i.owner == c);
		}

		internal static void DestroySceneObjects()
		{
			foreach (GameObject go in objects.Where(g => g.transform.parentTransform == null && !g.persistent && !g.isAsset).ToList())
				DestroyNow(go);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[key] = found;
		}

		/// <summary>Calls a Unity message on a behaviour; false when it has no such method.</summary>
		internal static bool Call(Behaviour b, string name, object arg)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
				// Any message that returns an IEnumerator is started as a coroutine, Update and
				// LateUpdate included, which Unity does not run as coroutines.
				if (result is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		/// <summary>Sets a serialized field (or property) by name, as Unity's serializer fills a scene object.</summary>
		public static void SetField(object target, string name, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
				PropertyInfo p = t.GetProperty(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (p != null) { p.SetValue(target, Convert(value, p.PropertyType)); return; }
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		internal static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
			if (type.IsArray && value is IList list)
			{
				Array arr = Array.CreateInstance(type.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++) arr.SetValue(Convert(list[i], type.GetElementType()), i);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is IList items)
			{
				var result = (IList)Activator.CreateInstance(type);
				foreach (object item in items) result.Add(Convert(item, type.GetGenericArguments()[0]));
				return result;
			}
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>Makes root's hierarchy a prefab asset (no part in any scene until instantiated), loadable at resourcesPath.</summary>
		public static GameObject Prefab(GameObject root, string resourcesPath)
		{
			foreach (GameObject g in Subtree(root)) g.isAsset = true;
			root.activeFlag = true;
			Refresh(root);
			if (resourcesPath != null) Resources.Register(resourcesPath, root);
			return root;
		}

		/// <summary>The build settings' scene list: index = build index.</summary>
		public static void SetScenes(params string[] names) { SceneManager.buildScenes = names.ToList(); }

		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }

		public static void PressMouse(int button) { Input.SetButton(button, true); }

		public static void ReleaseMouse(int button) { Input.SetButton(button, false); }

		public static void PressKey(KeyCode key) { Input.SetKey(key, true); }

		public static void ReleaseKey(KeyCode key) { Input.SetKey(key, false); }

		public static void SetTouches(params Touch[] touches) { Input.touches = touches; }

		public static void SetGyro(Quaternion attitude, Vector3 gravity) { Input.gyro.attitude = attitude; Input.gyro.gravity = gravity; }

		public static void SetScreen(int width, int height, float dpi) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }

		public static void SetGyroscopeSupported(bool supported) { SystemInfo.supportsGyroscope = supported; }

		internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 pos, Quaternion rot)
		{
			GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			List<GameObject> tree = Subtree(srcRoot);
			foreach (GameObject g in tree)
			{
				var copy = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
				copy.activeFlag = false;
				copy.live = false;
				copy.layer = g.layer;
				copy.tag = g.tag;
				map[g] = copy;
				map[g.transform] = copy.transform;
				foreach (Component c in g.components)
					if (!(c is Transform) && !c.destroyed)
					{
						Component cc = CreateComponent(copy, c.GetType());
						if (c is Behaviour b) ((Behaviour)cc).enabledFlag = b.enabledFlag;
						map[c] = cc;
					}
			}
			foreach (GameObject g in tree)
			{
				var copy = (GameObject)map[g];
				Transform t = copy.transform;
				t.localPosition = g.transform.localPosition;
				t.localRotation = g.transform.localRotation;
				t.localScale = g.transform.localScale;
				if (g.transform is RectTransform r) { ((RectTransform)t).sizeDelta = r.sizeDelta; ((RectTransform)t).pivot = r.pivot; }
				if (g != srcRoot)
				{
					t.parentTransform = (Transform)map[g.transform.parentTransform];
					t.parentTransform.children.Add(t);
				}
				foreach (Component c in g.components)
					if (map.TryGetValue(c, out Object cc) && !(c is Transform))
						CopyFields(c, cc, stubAssembly == c.GetType().Assembly, map);
			}
			var rootCopy = (GameObject)map[srcRoot];
			rootCopy.name = srcRoot.name + "(Clone)";
			if (parent != null)
			{
				rootCopy.transform.parentTransform = parent;
				parent.children.Add(rootCopy.transform);
			}
			if (setPose) { rootCopy.transform.position = pos; rootCopy.transform.rotation = rot; }
			foreach (GameObject g in tree) ((GameObject)map[g]).activeFlag = g.activeFlag;
			Refresh(rootCopy);
			return map[original];
		}

		static readonly object Skip = new object();

		static void CopyFields(object src, object dst, bool allFields, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool stubDeclared = t.Assembly == stubAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					bool serialized = stubDeclared ? allFields
						: !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
					if (!serialized) continue;
					object value = CloneValue(f.GetValue(src), map);
					if (value != Skip) f.SetValue(dst, value);
				}
			}
		}

		static object CloneValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v is Delegate) return v is Delegate ? Skip : v;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type type = v.GetType();
			if (type.IsValueType) return v;
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CloneValue(arr.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v) { object c = CloneValue(item, map); if (c != Skip) copy.Add(c); }
				return copy;
			}
			bool stubType = type.Assembly == stubAssembly;
			if (!stubType && (!type.IsSerializable || type.Namespace != null && type.Namespace.StartsWith("System"))) return Skip;
			object clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(v, clone, stubType, map);
			return clone;
		}
	}
}
