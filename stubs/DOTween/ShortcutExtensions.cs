// Stand-in for DOTween (the tweening plug-in), written from the game's calls, not the maker's code:
// the DO... shortcuts on engine objects, and the by-target controls.
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static readonly System.Random random = new System.Random(12345);

		static Tweener Make(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
		{
			return new Tweener { target = target, bound = true, get = get, set = set, end = end, duration = duration };
		}
		static Tweener Make(Object target, Func<float> get, Action<float> set, float end, float duration)
		{
			return Make(target, () => new Vector3(get(), 0, 0), v => set(v.x), new Vector3(end, 0, 0), duration);
		}
		static Color Alpha(Color c, float a) { return new Color(c.r, c.g, c.b, a); }

		// ---- fades ----
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Make(target, () => target.alpha, a => target.alpha = a, endValue, duration);
		}
		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return Make(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);
		}
		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return Make(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);
		}
		public static Tweener DOFade(this Material target, float endValue, float duration)
		{
			return Make(target, () => target.color.a, a => target.color = Alpha(target.color, a), endValue, duration);
		}

		// ---- transforms ----
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}
		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return Make(target, () => target.localScale.y, y => { Vector3 s = target.localScale; target.localScale = new Vector3(s.x, y, s.z); }, endValue, duration);
		}
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.position, v => target.position = v, endValue, duration);
		}
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
		}
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return Make(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; target.localPosition = new Vector3(x, p.y, p.z); }, endValue, duration);
		}
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return Make(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; target.localPosition = new Vector3(p.x, y, p.z); }, endValue, duration);
		}
		/// <summary>Rotates by Euler angles: the short way to an absolute end, the whole way when relative.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Tweener t = Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
			t.angles = true;
			return t;
		}
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
		{
			Tweener t = Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
			t.angles = true;
			return t;
		}
		/// <summary>
		/// Shakes localPosition about its value at start: vibrato * duration random offsets (a fixed-seed
		/// generator, each axis within +-strength) that shrink to nothing, then back at the start.
		/// randomness and snapping are taken but not used.
		/// </summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool snapping)
		{
			int n = Math.Max(2, (int)(vibrato * duration));
			var points = new Vector3[n + 1];
			for (int i = 1; i < n; i++)
			{
				float k = 1f - (float)i / n;
				points[i] = new Vector3(Next() * strength.x, Next() * strength.y, Next() * strength.z) * k;
			}
			Tweener t = Make(target, () => target.localPosition, v => target.localPosition = v, Vector3.zero, duration);
			t.shake = f => { float x = f * n; int i = Math.Min((int)x, n - 1); return Vector3.Lerp(points[i], points[i + 1], x - i); };
			return t;
		}
		static float Next() { return (float)(random.NextDouble() * 2 - 1); }

		// ---- by target: every live tween made on it, or a sequence holding one ----
		public static void DOKill(this Component target, bool complete = false)
		{
			foreach (Tween t in DOTween.On(target)) t.Kill(complete);
		}
		/// <summary>Jumps to the end value, fires OnComplete, then kills.</summary>
		public static void DOComplete(this Component target)
		{
			foreach (Tween t in DOTween.On(target)) t.Kill(true);
		}
		public static void DOPause(this Component target)
		{
			foreach (Tween t in DOTween.On(target)) t.paused = true;
		}
		public static void DOPlay(this Component target)
		{
			foreach (Tween t in DOTween.On(target)) t.paused = false;
		}
	}
}
