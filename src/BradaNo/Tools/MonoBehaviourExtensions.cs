/*
 * Runs a callback later by starting a coroutine on the given MonoBehaviour, which owns it: after
 * an unscaled-time delay, after a number of frames, or once a condition returns true. Each public
 * method returns the Coroutine so the caller can stop it early.
 */
using UnityEngine;
using System.Collections;

namespace BradaNo.Tools
{
	public static class MonoBehaviourExtensions
	{
		public static Coroutine ExecuteAfterDelay_Extend(this MonoBehaviour monoBehaviour, float delay, System.Action action)
		{
			return monoBehaviour.StartCoroutine(ExecuteAfterDelayCoroutine(delay, action));
		}

		private static IEnumerator ExecuteAfterDelayCoroutine(float delay, System.Action action)
		{
			// Unscaled time keeps counting while Time.timeScale is 0.
			float startTime = Time.unscaledTime;
			while (Time.unscaledTime - startTime < delay)
			{
				yield return null;
			}
			action();
		}

		public static Coroutine ExecuteAfterFrames_Extend(this MonoBehaviour monoBehaviour, int frameCount, System.Action action)
		{
			return monoBehaviour.StartCoroutine(ExecuteAfterFramesCoroutine(frameCount, action));
		}
		
		private static IEnumerator ExecuteAfterFramesCoroutine(int frameCount, System.Action action)
		{
			// With frameCount 0 the action runs inside the StartCoroutine call.
			for (int i = 0; i < frameCount; i++)
			{
				yield return null;
			}
			action();
		}
		
		public static Coroutine ExecuteUponCondition_Extend(this MonoBehaviour monoBehaviour, System.Func<bool> condition, System.Action action)
		{
			return monoBehaviour.StartCoroutine(ExecuteUponConditionCoroutine(condition, action));
		}
		
		private static IEnumerator ExecuteUponConditionCoroutine(System.Func<bool> condition, System.Action action)
		{
			while (condition() == false)
			{
				yield return null;
			}
			action();
		}
		
	}
}
