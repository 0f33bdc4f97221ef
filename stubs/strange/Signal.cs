// Stand-in for StrangeIoC (strange): signals with listeners, one-shot listeners and dispatch.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
	public abstract class BaseSignal
	{
		private class Listener
		{
			public Delegate key;
			public Action<object[]> invoke;
			public bool once;
		}

		private readonly List<Listener> listeners = new List<Listener>();

		internal abstract Type[] ArgTypes { get; }

		internal void Add(Delegate key, Action<object[]> invoke, bool once)
		{
			if (key == null || listeners.Exists(l => l.key.Equals(key))) return;
			listeners.Add(new Listener { key = key, invoke = invoke, once = once });
		}

		internal void Remove(Delegate key)
		{
			listeners.RemoveAll(l => l.key.Equals(key));
		}

		/// <summary>
		/// Listeners run in the order added, one-shot and regular mixed; StrangeIoC's Signal calls
		/// all regular listeners before the one-shot ones.
		/// </summary>
		internal void Invoke(object[] args)
		{
			Listener[] current = listeners.ToArray();
			listeners.RemoveAll(l => l.once);
			foreach (Listener l in current) l.invoke(args);
		}
	}

	public class Signal : BaseSignal
	{
		internal override Type[] ArgTypes { get { return Type.EmptyTypes; } }
		public void AddListener(Action callback) { Add(callback, a => callback(), false); }
		public void AddOnce(Action callback) { Add(callback, a => callback(), true); }
		public void RemoveListener(Action callback) { Remove(callback); }
		public void Dispatch() { Invoke(new object[0]); }
	}

	public class Signal<T> : BaseSignal
	{
		internal override Type[] ArgTypes { get { return new[] { typeof(T) }; } }
		public void AddListener(Action<T> callback) { Add(callback, a => callback((T)a[0]), false); }
		public void AddOnce(Action<T> callback) { Add(callback, a => callback((T)a[0]), true); }
		public void RemoveListener(Action<T> callback) { Remove(callback); }
		public void Dispatch(T arg) { Invoke(new object[] { arg }); }
	}

	public class Signal<T, U> : BaseSignal
	{
		internal override Type[] ArgTypes { get { return new[] { typeof(T), typeof(U) }; } }
		public void AddListener(Action<T, U> callback) { Add(callback, a => callback((T)a[0], (U)a[1]), false); }
		public void AddOnce(Action<T, U> callback) { Add(callback, a => callback((T)a[0], (U)a[1]), true); }
		public void RemoveListener(Action<T, U> callback) { Remove(callback); }
		public void Dispatch(T arg1, U arg2) { Invoke(new object[] { arg1, arg2 }); }
	}
}
