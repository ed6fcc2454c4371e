// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions, and Time (fixed 1/60 s
// frames; nothing waits on the wall clock). Written from the game's calls, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, onEnabled, started;

		internal void ResetState() { awoken = onEnabled = started = false; }

		public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo mi = null;
			for (Type t = GetType(); t != null && mi == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == methodName && m.GetParameters().Length == (value == null ? 0 : 1)) { mi = m; break; }
			if (mi == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Start((IEnumerator)mi.Invoke(this, value == null ? null : new[] { value }), methodName);
		}

		Coroutine Start(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, root = routine, methodName = methodName };
			c.stack.Push(routine);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(IEnumerator routine) { Engine.coroutines.ForEach(c => { if (c.owner == this && c.root == routine) c.done = true; }); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(string methodName) { Engine.coroutines.ForEach(c => { if (c.owner == this && c.methodName == methodName) c.done = true; }); }
		public void StopAllCoroutines() { Engine.coroutines.ForEach(c => { if (c.owner == this) c.done = true; }); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float waitUntil;
		internal bool done;
		internal int lastFrame = -1;

		bool Waiting()
		{
			switch (wait)
			{
				case WaitForSeconds _: return Time.time < waitUntil;
				case CustomYieldInstruction y: return y.keepWaiting;
				case AsyncOperation op: return !op.isDone;
				case Coroutine c: return !c.done;
				default: return false;
			}
		}

		/// <summary>Resumes the routine once its wait is over, running it to its next yield.</summary>
		internal void Step()
		{
			lastFrame = Time.frameCount;
			while (!done)
			{
				if (Waiting()) return;
				wait = null;
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); done = true; return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
				wait = y;
				if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Only 0 or 1 in this stub, with no values in between; Unity reports partial progress
		/// while the operation runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
	}

	public static class Time
	{
		public const float FrameTime = 1f / 60f;
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return FrameTime * timeScale; } }
		public static float unscaledDeltaTime { get { return FrameTime; } }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Advances 1/60 s per frame with the frame clock, unlike Unity, where it is wall-clock
		/// time since startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }

		internal static void Advance()
		{
			time += deltaTime;
			unscaledTime += FrameTime;
			frameCount++;
		}
	}
}
