// Stand-in for Unity's engine (UnityEngine): MonoBehaviour, coroutines and yield instructions.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Coroutines are kept in the shared Engine.coroutines list and take their first step at once.
	/// Ready says when one may step again: from Time.time, a yielded Coroutine's done flag, an
	/// AsyncOperation's isDone, or a later frame. Stopping a coroutine only sets done.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			co.Step();
			return co;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			var co = StartCoroutine((IEnumerator)m.Invoke(this, args));
			co.methodName = methodName;
			return co;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in Engine.coroutines)
				if (co.owner == this && co.routine == routine) co.done = true;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in Engine.coroutines)
				if (co.owner == this && co.methodName == methodName) co.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Engine.coroutines)
				if (co.owner == this) co.done = true;
		}

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, time = Time.time + time, repeat = -1 }); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, time = Time.time + time, repeat = repeatRate }); }

		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }

		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }

	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waiting;
		internal float resumeAt;
		internal int yieldedFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool AtEndOfFrame { get { return waiting is WaitForEndOfFrame; } }

		internal bool Ready
		{
			get
			{
				switch (waiting)
				{
					case WaitForSeconds _: return Time.time >= resumeAt;
					case Coroutine c: return c.done;
					case AsyncOperation op: return op.isDone;
					default: return Time.frameCount > yieldedFrame;
				}
			}
		}

		internal void Step()
		{
			if (done) return;
			if (owner == null || !owner.gameObject.activeInHierarchy) { done = true; return; }
			try { if (!routine.MoveNext()) { done = true; return; } }
			catch (System.Exception e) { Debug.LogException(e); done = true; return; }
			waiting = routine.Current;
			yieldedFrame = Time.frameCount;
			if (waiting is WaitForSeconds w) resumeAt = Time.time + w.seconds;
		}
	}
}
