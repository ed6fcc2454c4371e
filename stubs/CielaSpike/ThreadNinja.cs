// Stand-in for Thread Ninja (CielaSpike): StartCoroutineAsync runs the enumerator as an ordinary
// coroutine on the same behaviour (DESIGN); nothing moves to another thread.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
	public static class ThreadNinjaMonoBehaviourExtensions
	{
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			return behaviour.StartCoroutine(routine);
		}
	}
}
