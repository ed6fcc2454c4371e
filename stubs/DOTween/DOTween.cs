// Stand-in for DOTween (the tweening plug-in), written from the game's calls, not the maker's code:
// tweens, sequences and the per-frame update that Engine.Frame runs through Engine.FrameHooks.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InCubic, OutQuart, OutQuint, InExpo, OutExpo, InCirc, OutCirc, OutSine, OutBack, OutBounce }
	public enum LoopType { Restart }
	public enum RotateMode { Fast }

	/// <summary>Something that runs over frame time: a Tweener or a Sequence. Autoplays.</summary>
	public abstract class Tween
	{
		internal object target;          // the receiver of the shortcut (by-target calls match it)
		internal bool bound;             // made on a Unity object: dies silently with it
		internal Sequence parent;
		internal float at, delay, duration, position;  // position: time since start, delay included
		internal int loops = 1, loopsDone;
		internal bool relative, started, paused, complete, killed;
		internal Ease ease = Ease.OutQuad;
		internal Action onUpdate, onComplete;

		internal Tween() { DOTween.Add(this); }

		internal float Full { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }
		internal bool Dead() { return bound && target as Object == null; }
		internal virtual bool Has(object o) { return target != null && ReferenceEquals(target, o); }
		internal abstract void Startup();
		internal abstract void Render(float loopTime);
		internal virtual void Rewind() { }

		public void Kill(bool complete = false) { if (complete) Complete(); killed = true; }
		public bool IsPlaying() { return !killed && !paused && !complete; }
		/// <summary>Length with loops, without the delay.</summary>
		public float Duration() { return loops < 0 ? float.PositiveInfinity : duration * loops; }

		/// <summary>Jumps to the end (the end of the current loop when looping forever) and completes.</summary>
		internal void Complete()
		{
			if (killed || complete) return;
			if (loops < 0) loops = loopsDone + 1;
			Goto(Full);
		}

		/// <summary>Moves to time p (delay included) and applies the value there; fires the callbacks.</summary>
		internal void Goto(float p)
		{
			if (Dead()) killed = true;
			if (killed) return;
			position = p;
			if (p < delay) return;
			if (!started) { started = true; Startup(); }
			float t = p - delay;
			bool done = duration <= 0 || (loops >= 0 && t >= duration * loops - 1e-4f);
			int n = done ? Math.Max(loops, loopsDone + 1) : (int)(t / duration);
			if (n > loopsDone)
			{
				Render(duration);
				loopsDone = n;
				if (killed) return;
				if (!done) Rewind();
			}
			if (!done) Render(t - n * duration);
			if (killed) return;
			onUpdate?.Invoke();
			if (!done || killed) return;
			complete = true;
			onComplete?.Invoke();
			if (parent == null) killed = true;
		}
	}

	/// <summary>Drives one value from its value at start (after the delay) to an end value.</summary>
	public sealed class Tweener : Tween
	{
		internal Func<Vector3> get;
		internal Action<Vector3> set;
		internal Vector3 end, start, to;
		internal bool angles;                 // Euler angles: absolute ends take the short way round
		internal Func<float, Vector3> shake;  // offset from start by the raw fraction (shakes)

		internal override void Startup()
		{
			start = get();
			Vector3 change = relative ? end : end - start;
			if (angles && !relative) change = new Vector3(Short(change.x), Short(change.y), Short(change.z));
			to = start + change;
		}
		static float Short(float a) { a = Mathf.Repeat(a, 360f); return a > 180f ? a - 360f : a; }

		internal override void Render(float loopTime)
		{
			if (Dead()) { killed = true; return; }
			float f = duration > 0 ? Mathf.Clamp01(loopTime / duration) : 1f;
			if (shake != null) { set(start + shake(f)); return; }
			float e = DOTween.Evaluate(ease, f);
			set(start * (1f - e) + to * e);
		}
	}

	/// <summary>Tweens placed on one timeline; loops and callbacks apply to the whole.</summary>
	public sealed class Sequence : Tween
	{
		readonly List<Tween> children = new List<Tween>();

		internal Sequence() { }

		public Sequence Append(Tween t) { return Insert(duration, t); }
		public Sequence AppendInterval(float interval) { duration += interval; return this; }
		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.active.Remove(t);
			t.parent = this;
			t.at = atPosition;
			children.Add(t);
			duration = Math.Max(duration, atPosition + t.Full);
			return this;
		}

		internal override bool Has(object o) { return base.Has(o) || children.Exists(c => c.Has(o)); }
		internal override void Startup() { }
		internal override void Render(float loopTime)
		{
			for (int i = 0; i < children.Count && !killed; i++)
			{
				Tween c = children[i];
				float p = loopTime - c.at;
				if (!c.killed && !c.complete && p >= 0) c.Goto(Math.Min(p, c.Full));
			}
		}
		internal override void Rewind()
		{
			for (int i = children.Count - 1; i >= 0; i--)
			{
				Tween c = children[i];
				c.Rewind();
				if (c.started && !c.killed) c.Render(0f);
				c.position = 0f;
				c.loopsDone = 0;
				c.complete = false;
			}
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> active = new List<Tween>();
		static bool hooked;

		public static void Init()
		{
			if (hooked) return;
			hooked = true;
			Engine.FrameHooks += Update;
		}

		internal static void Add(Tween t) { Init(); active.Add(t); }

		public static Sequence Sequence() { return new Sequence(); }

		/// <summary>A tween of a plain value: the setter gets each frame's value.</summary>
		public static Tweener To(Action<float> setter, float startValue, float endValue, float duration)
		{
			return new Tweener { get = () => new Vector3(startValue, 0, 0), set = v => setter(v.x), end = new Vector3(endValue, 0, 0), duration = duration };
		}

		/// <summary>True while a live, playing tween on the target (or a sequence holding one) exists.</summary>
		public static bool IsTweening(object target)
		{
			return active.Exists(t => t.IsPlaying() && !t.Dead() && t.Has(target));
		}

		internal static List<Tween> On(object target) { return active.FindAll(t => !t.killed && t.Has(target)); }

		static void Update()
		{
			float dt = Time.deltaTime;
			foreach (Tween t in active.ToArray())
			{
				if (t.killed || t.paused) continue;
				try { t.Goto(t.position + dt); }
				catch (Exception ex) { t.killed = true; Debug.LogException(ex); }
			}
			active.RemoveAll(t => t.killed);
		}

		internal static float Evaluate(Ease ease, float t)
		{
			double x = t;
			switch (ease)
			{
				case Ease.InQuad: return (float)(x * x);
				case Ease.OutQuad: return (float)(x * (2 - x));
				case Ease.InOutQuad: return (float)(x < 0.5 ? 2 * x * x : 1 - Math.Pow(-2 * x + 2, 2) / 2);
				case Ease.InCubic: return (float)(x * x * x);
				case Ease.OutQuart: return (float)(1 - Math.Pow(1 - x, 4));
				case Ease.OutQuint: return (float)(1 - Math.Pow(1 - x, 5));
				case Ease.InExpo: return x <= 0 ? 0f : (float)Math.Pow(2, 10 * x - 10);
				case Ease.OutExpo: return x >= 1 ? 1f : (float)(1 - Math.Pow(2, -10 * x));
				case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - x * x));
				case Ease.OutCirc: return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
				case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
				case Ease.OutBack: { const double c1 = 1.70158, c3 = c1 + 1; return (float)(1 + c3 * Math.Pow(x - 1, 3) + c1 * Math.Pow(x - 1, 2)); }
				case Ease.OutBounce:
				{
					const double n = 7.5625, d = 2.75;
					if (x < 1 / d) return (float)(n * x * x);
					if (x < 2 / d) { x -= 1.5 / d; return (float)(n * x * x + 0.75); }
					if (x < 2.5 / d) { x -= 2.25 / d; return (float)(n * x * x + 0.9375); }
					x -= 2.625 / d; return (float)(n * x * x + 0.984375);
				}
				default: return t;
			}
		}
	}

	/// <summary>The chained settings (each returns the tween it was called on).</summary>
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		/// <summary>The object that by-target calls (DOKill, IsTweening) find the tween by.</summary>
		public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
		/// <summary>Relative mode: the end is the start value plus the given end.</summary>
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
		/// <summary>-1 loops forever; each loop restarts from the start value.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
		public static T OnUpdate<T>(this T t, Action action) where T : Tween { t.onUpdate = action; return t; }
		public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
	}
}
