// Stand-in for Unity's engine (UnityEngine): GameObject, Component and Behaviour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Components live in each GameObject's list, with transformComponent kept apart as its
	/// Transform. AddComponent first adds any RequireComponent types still missing, and a
	/// RectTransform takes the place of the plain Transform. Lookups skip destroyed components, and
	/// activeInHierarchy walks up the parent chain.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformComponent;
		internal bool activeFlag = true;
		internal bool persistent;
		internal bool isAsset;
		internal bool live;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.Register(this);
			live = true;
			transformComponent = (Transform)Engine.CreateComponent(this, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public Transform transform { get { return transformComponent; } }

		public GameObject gameObject { get { return this; } }

		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity throws when a tag is set that is not
		/// defined in its tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return activeFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				if (isAsset || destroyed || !activeFlag) return false;
				Transform p = transformComponent.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			activeFlag = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in req.types)
					if (t != null && GetComponent(t) == null) AddComponent(t);
			if (type == typeof(RectTransform) && !(transformComponent is RectTransform))
			{
				var rect = (RectTransform)Engine.CreateComponent(this, type);
				rect.CopyFrom(transformComponent);
				components.Remove(transformComponent);
				transformComponent = rect;
				return rect;
			}
			Component c = Engine.CreateComponent(this, type);
			if (live) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }

		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Engine.Subtree(this).Where(g => includeInactive || g.activeInHierarchy)
				.SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transformComponent; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && t.gameObject.activeInHierarchy) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is Behaviour b && !c.destroyed) received |= Engine.Call(b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// The options argument is ignored: each object up the chain is sent DontRequireReceiver,
		/// so no error is logged when nothing receives, unlike Unity with RequireReceiver.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			for (Transform t = transformComponent; t != null; t = t.parent)
				t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					string first = path.Split('/')[0];
					if (go.transform.parent == null && go.name == first)
					{
						Transform found = path == first ? go.transform : go.transform.Find(path.Substring(first.Length + 1));
						if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
					}
				}
				else if (go.name == name) return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
		}

		/// <summary>
		/// Every shape but Sphere gets a BoxCollider and an empty named Mesh here, unlike Unity,
		/// which gives capsules and cylinders a CapsuleCollider, planes and quads a MeshCollider,
		/// and real geometry.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
			// Primitives come with the default material, as in Unity.
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
			if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
			else go.AddComponent<BoxCollider>();
			return go;
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return owner.transform; } }

		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }

		public Component GetComponent(Type type) { return owner.GetComponent(type); }

		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		internal bool awoken;
		internal bool started;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (!awoken || destroyed || !gameObject.activeInHierarchy) return;
				if (value) Engine.Call(this, "OnEnable", null);
				else Engine.Call(this, "OnDisable", null);
			}
		}

		public bool isActiveAndEnabled { get { return enabledFlag && gameObject.activeInHierarchy; } }
	}
}
