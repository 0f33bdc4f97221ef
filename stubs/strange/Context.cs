// Stand-in for StrangeIoC (strange): contexts, context views and the injection binder.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using strange.extensions.command.api;
using strange.extensions.context.impl;
using strange.extensions.mediation.api;

namespace strange.extensions.context.api
{
	public class InjectionBinding
	{
		internal readonly Type key;
		internal readonly Context owner;
		internal Type valueType;
		internal bool singleton;
		internal bool hasValue;
		internal object value;

		internal InjectionBinding(Type key, Context owner)
		{
			this.key = key;
			this.owner = owner;
			valueType = key;
		}

		public InjectionBinding To<U>() { valueType = typeof(U); return this; }
		public InjectionBinding ToSingleton() { singleton = true; return this; }
		public InjectionBinding ToValue(object obj) { hasValue = true; value = obj; return this; }

		public InjectionBinding CrossContext()
		{
			Context.crossBindings[key] = this;
			return this;
		}

		internal object GetInstance()
		{
			if (hasValue) return value;
			object instance = Activator.CreateInstance(valueType);
			if (singleton) { hasValue = true; value = instance; }
			owner.Inject(instance, null, null);
			return instance;
		}
	}

	public class InjectionBinder
	{
		private readonly Context context;
		internal readonly Dictionary<Type, InjectionBinding> bindings = new Dictionary<Type, InjectionBinding>();

		internal InjectionBinder(Context context) { this.context = context; }

		public T GetInstance<T>()
		{
			InjectionBinding binding = context.Find(typeof(T));
			// An unbound type gives default(T) here, null for signals, where StrangeIoC's
			// injection binder throws an InjectionException.
			return binding == null ? default(T) : (T)binding.GetInstance();
		}

		public InjectionBinding Bind<T>()
		{
			InjectionBinding binding = new InjectionBinding(typeof(T), context);
			bindings[typeof(T)] = binding;
			return binding;
		}
	}
}

namespace strange.extensions.context.impl
{
	using strange.extensions.context.api;

	public class Context
	{
		/// <summary>The first context made; views with no context view above them register with it.</summary>
		public static Context firstContext;

		internal static readonly Dictionary<Type, InjectionBinding> crossBindings = new Dictionary<Type, InjectionBinding>();

		public InjectionBinder injectionBinder { get; private set; }
		public CommandBinder commandBinder { get; private set; }
		public MediationBinder mediationBinder { get; private set; }

		public Context(MonoBehaviour view)
		{
			if (firstContext == null) firstContext = this;
			injectionBinder = new InjectionBinder(this);
			commandBinder = new CommandBinder(this);
			mediationBinder = new MediationBinder(this);
			mapBindings();
			Launch();
		}

		protected virtual void mapBindings()
		{
		}

		public virtual void Launch()
		{
		}

		/// <summary>Forgets the first context and every cross-context binding (engine reset).</summary>
		public static void ResetState()
		{
			firstContext = null;
			crossBindings.Clear();
		}

		internal InjectionBinding Find(Type type)
		{
			InjectionBinding binding;
			if (injectionBinder.bindings.TryGetValue(type, out binding)) return binding;
			return crossBindings.TryGetValue(type, out binding) ? binding : null;
		}

		/// <summary>Fills target's [Inject] properties: first from the extra typed values, then the bindings.</summary>
		internal void Inject(object target, Type[] extraTypes, object[] extraValues)
		{
			foreach (PropertyInfo property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!property.CanWrite || !property.IsDefined(typeof(InjectAttribute), true)) continue;
				int extra = extraTypes == null ? -1 : Array.FindIndex(extraTypes, t => property.PropertyType.IsAssignableFrom(t));
				if (extra >= 0)
				{
					property.SetValue(target, extraValues[extra]);
					continue;
				}
				InjectionBinding binding = Find(property.PropertyType);
				// A property whose type has no binding is left unset here; StrangeIoC raises an
				// InjectionException for a missing binding instead.
				if (binding != null) property.SetValue(target, binding.GetInstance());
			}
		}

		internal void Remove()
		{
			commandBinder.RemoveAll();
			mediationBinder.bindings.Clear();
			List<Type> owned = new List<Type>();
			foreach (KeyValuePair<Type, InjectionBinding> pair in crossBindings)
			{
				if (pair.Value.owner == this) owned.Add(pair.Key);
			}
			foreach (Type type in owned) crossBindings.Remove(type);
			if (firstContext == this) firstContext = null;
		}
	}

	public class ContextView : MonoBehaviour
	{
		public Context context { get; set; }

		protected virtual void OnDestroy()
		{
			if (context != null) context.Remove();
		}
	}
}
