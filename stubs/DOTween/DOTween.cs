// Stand-in for DOTween (DG.Tweening): the tween list, its per-frame driver, To and Kill.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenDriver driver;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			float from = 0f;
			return Add(new Tweener(), null, duration, () => from = getter(), p => setter(from * (1f - p) + endValue * p));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			Color from = default(Color);
			return Add(new Tweener(), null, duration, () => from = getter(), p => setter(ShortcutExtensions.Lerp(from, endValue, p)));
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in tweens.ToArray())
				if (!t.killed && t.target != null && ReferenceEquals(t.target, targetOrId)) { t.Kill(complete); count++; }
			return count;
		}

		// Engine reset: forgets every tween; a driver left from before stops ticking.
		internal static void ResetState()
		{
			tweens.Clear();
			driver = null;
		}

		internal static T Add<T>(T t, object target, float duration, System.Action begin, System.Action<float> apply) where T : Tween
		{
			t.target = target;
			t.duration = duration;
			t.begin = begin;
			t.apply = apply;
			tweens.Add(t);
			if (driver == null)
			{
				GameObject go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				driver = go.AddComponent<DOTweenDriver>();
			}
			return t;
		}

		internal static void Tick(DOTweenDriver from)
		{
			if (from != driver) { Object.Destroy(from.gameObject); return; }
			float dt = Time.deltaTime;
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed) continue;
				if (t.target is Object o && o == null) { t.killed = true; continue; }
				t.Advance(dt);
			}
			tweens.RemoveAll(t => t.killed);
		}
	}

	// The hidden object that advances all tweens each frame.
	internal sealed class DOTweenDriver : MonoBehaviour
	{
		void Update()
		{
			DOTween.Tick(this);
		}
	}
}
