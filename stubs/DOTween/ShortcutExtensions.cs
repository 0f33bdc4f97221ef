// Stand-in for DOTween (DG.Tweening): the DO... shortcuts on transforms, UI, audio and materials.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		// Exact at both ends (p = 0 gives a, p = 1 gives b).
		internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return a * (1f - p) + b * p; }
		internal static Vector2 Lerp(Vector2 a, Vector2 b, float p) { return a * (1f - p) + b * p; }
		internal static float Lerp(float a, float b, float p) { return a * (1f - p) + b * p; }
		internal static Color Lerp(Color a, Color b, float p)
		{
			return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));
		}

		static Vector3 Snap(Vector3 v, bool snapping)
		{
			return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
		}

		// Transform

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			return DOTween.Add(new Tweener(), target, duration, () => from = target.localScale, p => target.localScale = Lerp(from, endValue, p));
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			float from = 0f;
			return DOTween.Add(new Tweener(), target, duration, () => from = target.localScale.x, p =>
			{
				Vector3 s = target.localScale;
				s.x = Lerp(from, endValue, p);
				target.localScale = s;
			});
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			return DOTween.Add(new Tweener(), target, duration, () => from = target.localPosition, p => target.localPosition = Lerp(from, endValue, p));
		}

		// FastBeyond360: turns through the whole euler difference, full turns included.
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
		{
			// The mode argument is never read, and RotateMode here has only FastBeyond360.
			Vector3 from = Vector3.zero;
			return DOTween.Add(new Tweener(), target, duration, () => from = target.eulerAngles, p => target.rotation = Quaternion.Euler(Lerp(from, endValue, p)));
		}

		// Oscillates around the start with an amplitude fading to zero; elasticity scales the swings back past the start.
		static Vector3 Punch(Vector3 punch, float p, float duration, int vibrato, float elasticity)
		{
			float s = Mathf.Sin(p * Mathf.Max(1f, vibrato * duration) * Mathf.PI);
			if (s < 0f) s *= elasticity;
			return punch * (s * (1f - p));
		}

		/// <summary>
		/// As in DOTween, the punch ends back on the start. Here, though, vibrato and elasticity
		/// have no defaults (DOTween's are 10 and 1) and must be passed.
		/// </summary>
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
		{
			Vector3 from = Vector3.zero;
			return DOTween.Add(new Tweener(), target, duration, () => from = target.localScale,
				p => target.localScale = p >= 1f ? from : from + Punch(punch, p, duration, vibrato, elasticity));
		}

		public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
		{
			Quaternion from = Quaternion.identity;
			Vector3 euler = Vector3.zero;
			return DOTween.Add(new Tweener(), target, duration, () => { from = target.localRotation; euler = target.localEulerAngles; },
				p => target.localRotation = p >= 1f ? from : Quaternion.Euler(euler + Punch(punch, p, duration, vibrato, elasticity)));
		}

		// Jumps between random offsets of shrinking size, each turned up to randomness degrees
		// away from the opposite of the last one, and ends on the start.
		public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping)
		{
			// Every argument must be passed here, and there is no fadeOut choice. The offsets
			// always shrink to zero, as with DOTween's default fadeOut of true.
			Vector3 from = Vector3.zero;
			Vector3[] points = null;
			return DOTween.Add(new Tweener(), target, duration, () =>
			{
				from = target.localPosition;
				int n = Mathf.Max(2, Mathf.RoundToInt(vibrato * duration) + 1);
				points = new Vector3[n + 1];
				Vector3 dir = Quaternion.Euler(Random.Range(0f, 360f), Random.Range(0f, 360f), 0f) * Vector3.forward;
				for (int i = 1; i < n; i++)
				{
					points[i] = dir * (strength * (n - i) / n);
					dir = Quaternion.Euler(Random.Range(-randomness, randomness), Random.Range(-randomness, randomness), 0f) * -dir;
				}
			}, p =>
			{
				if (p >= 1f) { target.localPosition = from; return; }
				float seg = Mathf.Clamp01(p) * (points.Length - 1);
				int i = Mathf.Min((int)seg, points.Length - 2);
				target.localPosition = Snap(from + Lerp(points[i], points[i + 1], seg - i), snapping);
			});
		}

		// RectTransform

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			Vector2 from = Vector2.zero;
			return DOTween.Add(new Tweener(), target, duration, () => from = target.anchoredPosition, p =>
			{
				Vector2 v = Lerp(from, endValue, p);
				target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
			});
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
		{
			Vector2 from = Vector2.zero;
			return DOTween.Add(new Tweener(), target, duration, () => from = target.sizeDelta, p => target.sizeDelta = Lerp(from, endValue, p));
		}

		// Fades: only the alpha moves

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return FadeAlpha(target, endValue, duration, () => target.color, c => target.color = c);
		}

		static Tweener FadeAlpha(object target, float endValue, float duration, System.Func<Color> get, System.Action<Color> set)
		{
			float from = 0f;
			return DOTween.Add(new Tweener(), target, duration, () => from = get().a, p =>
			{
				Color c = get();
				c.a = Lerp(from, endValue, p);
				set(c);
			});
		}

		public static Tweener DOColor(this Text target, Color endValue, float duration)
		{
			Color from = default(Color);
			return DOTween.Add(new Tweener(), target, duration, () => from = target.color, p => target.color = Lerp(from, endValue, p));
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			float from = 0f;
			return DOTween.Add(new Tweener(), target, duration, () => from = target.alpha, p => target.alpha = Lerp(from, endValue, p));
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			float from = 0f;
			return DOTween.Add(new Tweener(), target, duration, () => from = target.volume, p => target.volume = Lerp(from, endValue, p));
		}

		// Material

		public static Tweener DOFade(this Material target, float endValue, string property, float duration)
		{
			return FadeAlpha(target, endValue, duration, () => target.GetColor(property), c => target.SetColor(property, c));
		}

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			float from = 0f;
			return DOTween.Add(new Tweener(), target, duration, () => from = target.GetFloat(property), p => target.SetFloat(property, Lerp(from, endValue, p)));
		}

		// Kill

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static int DOKill(this Material target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}
}
