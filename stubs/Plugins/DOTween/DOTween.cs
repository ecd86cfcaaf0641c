// Stand-in for DOTween (DG.Tweening): the static DOTween entry (To) and the list of live tweens.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		private static readonly List<Tween> liveTweens = new List<Tween>();
		private static DOTweenComponent driver;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new TweenerCore<float>(getter, setter, endValue, duration, LerpFloat), null);
		}

		public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Add(new TweenerCore<int>(getter, setter, endValue, duration, LerpInt), null);
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Add(new TweenerCore<Color>(getter, setter, endValue, duration, LerpColor), null);
		}

		internal static float LerpFloat(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		internal static int LerpInt(int a, int b, float t)
		{
			return (int)System.Math.Round(a + (b - a) * (double)t);
		}

		internal static Color LerpColor(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * t;
		}

		/// <summary>Registers a new tween (on target, or none) and makes sure the driver exists.</summary>
		internal static T Add<T>(T tween, object target) where T : Tween
		{
			EnsureDriver();
			tween.target = target;
			liveTweens.Add(tween);
			return tween;
		}

		internal static void Remove(Tween tween)
		{
			liveTweens.Remove(tween);
		}

		/// <summary>Kills every live tween on target; returns how many.</summary>
		internal static int KillTweensOf(object target, bool complete)
		{
			int killed = 0;
			foreach (Tween tween in liveTweens.ToArray())
			{
				if (tween.isActive && ReferenceEquals(tween.target, target))
				{
					tween.DoKill(complete);
					killed++;
				}
			}
			return killed;
		}

		/// <summary>Called by the driver each frame: advances every live tween by its kind of time.</summary>
		internal static void Update(float deltaTime, float unscaledDeltaTime)
		{
			foreach (Tween tween in liveTweens.ToArray())
			{
				if (!tween.Advance(tween.isIndependentUpdate ? unscaledDeltaTime : deltaTime))
				{
					liveTweens.Remove(tween);
				}
			}
		}

		/// <summary>
		/// The driver is a hidden object kept across level loads. If it was destroyed (the world was
		/// reset), the tweens it drove belonged to that world and are dropped with it.
		/// </summary>
		private static void EnsureDriver()
		{
			if (driver != null)
			{
				return;
			}
			liveTweens.Clear();
			GameObject go = new GameObject("[DOTween]");
			Object.DontDestroyOnLoad(go);
			driver = go.AddComponent<DOTweenComponent>();
		}
	}
}
