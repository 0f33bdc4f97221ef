// Stand-in for DOTween (DG.Tweening): tweens, their settings and eases.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// Only six eases exist here, while DOTween has many more, Linear among them.
	/// </summary>
	public enum Ease { InQuad, OutQuad, InOutQuad, OutExpo, OutBack, InBounce }

	/// <summary>
	/// DOTween also has Incremental loops, which are absent here.
	/// </summary>
	public enum LoopType { Restart, Yoyo }

	/// <summary>
	/// DOTween's other modes, such as Fast, are absent here.
	/// </summary>
	public enum RotateMode { FastBeyond360 }

	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal float delay;
		internal float delayElapsed;
		internal float position;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease ease = Ease.OutQuad;
		internal AnimationCurve curve;
		internal TweenCallback onComplete;
		internal bool started;
		internal bool killed;
		// Reads the start values (when the delay ends); applies the eased progress.
		internal Action begin;
		internal Action<float> apply;

		public void Kill(bool complete = false)
		{
			if (killed) return;
			killed = true;
			if (!complete) return;
			if (!started) { started = true; begin(); }
			Finish();
		}

		// Advances by dt seconds; marks the tween killed once it is over.
		internal void Advance(float dt)
		{
			if (!started)
			{
				delayElapsed += dt;
				if (delayElapsed < delay) return;
				dt = delayElapsed - delay;
				started = true;
				begin();
			}
			position += dt;
			if (loops >= 0 && position >= duration * loops)
			{
				killed = true;
				Finish();
				return;
			}
			int loop = duration > 0 ? (int)(position / duration) : 0;
			float p = duration > 0 ? (position - loop * duration) / duration : 1f;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1f - p;
			apply(Eased(p));
		}

		void Finish()
		{
			apply(Eased(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0f : 1f));
			if (onComplete != null) onComplete();
		}

		float Eased(float t)
		{
			if (curve != null) return curve.Evaluate(t);
			switch (ease)
			{
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return t * (2f - t);
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
				case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
				case Ease.OutBack: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
				case Ease.InBounce: return 1f - OutBounce(1f - t);
			}
			return t;
		}

		static float OutBounce(float t)
		{
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}

	public class Tweener : Tween
	{
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			t.curve = null;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			t.curve = animCurve;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}
}
