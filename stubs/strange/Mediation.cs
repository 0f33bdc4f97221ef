// Stand-in for StrangeIoC (strange): views, mediators and the binder that pairs them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using strange.extensions.context.impl;
using strange.extensions.mediation.impl;

namespace strange.extensions.mediation.api
{
	public class MediationBinding
	{
		internal readonly List<Type> mediators = new List<Type>();

		public MediationBinding To<M>() where M : Mediator { mediators.Add(typeof(M)); return this; }
	}

	public class MediationBinder
	{
		private readonly Context context;
		internal readonly Dictionary<Type, MediationBinding> bindings = new Dictionary<Type, MediationBinding>();

		internal MediationBinder(Context context) { this.context = context; }

		public MediationBinding Bind<V>() where V : View
		{
			MediationBinding binding;
			if (!bindings.TryGetValue(typeof(V), out binding)) bindings[typeof(V)] = binding = new MediationBinding();
			return binding;
		}

		/// <summary>Injects the view, then adds, injects and registers each mediator bound to its type.</summary>
		internal void Register(View view, List<Mediator> mediators)
		{
			context.Inject(view, null, null);
			MediationBinding binding;
			if (!bindings.TryGetValue(view.GetType(), out binding)) return;
			foreach (Type type in binding.mediators.ToArray())
			{
				Mediator mediator = (Mediator)view.gameObject.AddComponent(type);
				context.Inject(mediator, new[] { view.GetType() }, new object[] { view });
				mediators.Add(mediator);
				mediator.OnRegister();
			}
		}
	}
}

namespace strange.extensions.mediation.impl
{
	public class Mediator : MonoBehaviour
	{
		public virtual void OnRegister()
		{
		}

		public virtual void OnRemove()
		{
		}
	}

	/// <summary>
	/// Registers in Awake with the context of the nearest ContextView above it that has one; failing
	/// that, in Start, again with such a context or else the first context.
	/// </summary>
	public class View : MonoBehaviour
	{
		// Kept outside the instance so that a copy made by Instantiate registers afresh.
		private static readonly ConditionalWeakTable<View, List<Mediator>> registrations = new ConditionalWeakTable<View, List<Mediator>>();

		protected virtual void Awake()
		{
			Register(false);
		}

		protected virtual void Start()
		{
			Register(true);
		}

		protected virtual void OnDestroy()
		{
			List<Mediator> mediators;
			if (!registrations.TryGetValue(this, out mediators)) return;
			registrations.Remove(this);
			foreach (Mediator mediator in mediators) mediator.OnRemove();
		}

		private void Register(bool finalTry)
		{
			List<Mediator> mediators;
			if (registrations.TryGetValue(this, out mediators)) return;
			Context context = null;
			for (Transform t = transform; t != null && context == null; t = t.parent)
			{
				ContextView contextView = t.GetComponent<ContextView>();
				if (contextView != null) context = contextView.context;
			}
			if (context == null && finalTry) context = Context.firstContext;
			if (context == null) return;
			mediators = new List<Mediator>();
			registrations.Add(this, mediators);
			context.mediationBinder.Register(this, mediators);
		}
	}
}
