// Stand-in for DOTween (DG.Tweening): Tween/Tweener, timing, loops, easing and callbacks.
using System;

namespace DG.Tweening
{
	/// <summary>
	/// A tween advanced by DOTween's driver each frame. It waits for its delay, captures its start
	/// value when it starts, then eases toward the end value over the duration, loop by loop.
	/// </summary>
	public abstract class Tween
	{
		/// <summary>DOTween's default ease when SetEase is not called.</summary>
		internal const Ease DefaultEase = Ease.OutQuad;
		private const float BackOvershoot = 1.70158f;

		internal object target;
		internal float duration;
		internal float delay;
		internal Ease ease = DefaultEase;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal bool isIndependentUpdate;
		internal TweenCallback onStart;
		internal TweenCallback onUpdate;
		internal TweenCallback onComplete;

		internal bool isActive = true;
		private bool delayComplete;
		private bool started;
		private float elapsedDelay;
		private float elapsed;

		/// <summary>Reads the start value from the target.</summary>
		internal abstract void Startup();

		/// <summary>Sets the target to the value at the given eased fraction (0 = start, 1 = end).</summary>
		internal abstract void ApplyFraction(float easedFraction);

		/// <summary>
		/// Advances the tween by deltaTime. Returns false once it is finished or killed.
		/// </summary>
		internal bool Advance(float deltaTime)
		{
			if (!isActive)
			{
				return false;
			}
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			if (unityTarget is not null && unityTarget == null)
			{
				// The target was destroyed: the tween dies silently.
				isActive = false;
				return false;
			}
			if (!delayComplete)
			{
				elapsedDelay += deltaTime;
				if (elapsedDelay < delay)
				{
					return true;
				}
				deltaTime = elapsedDelay - delay;
				delayComplete = true;
			}
			if (!started)
			{
				started = true;
				Startup();
				if (onStart != null)
				{
					onStart();
				}
				if (!isActive)
				{
					return false;
				}
			}
			elapsed += deltaTime;
			bool complete = ApplyElapsed();
			if (onUpdate != null)
			{
				onUpdate();
			}
			if (complete && isActive)
			{
				isActive = false;
				if (onComplete != null)
				{
					onComplete();
				}
			}
			return isActive;
		}

		/// <summary>Applies the value for the elapsed time; true when the last loop has ended.</summary>
		private bool ApplyElapsed()
		{
			int loopCount = loops == 0 ? 1 : loops;
			if (duration <= 0f)
			{
				ApplyFraction(Evaluate(FinalFraction(loopCount)));
				return true;
			}
			if (loopCount < 0)
			{
				// Infinite: keep the time within two loops so the yoyo parity is kept and the float
				// does not lose precision.
				elapsed %= 2f * duration;
			}
			int loopIndex = (int)(elapsed / duration);
			if (loopCount > 0 && loopIndex >= loopCount)
			{
				ApplyFraction(Evaluate(FinalFraction(loopCount)));
				return true;
			}
			float local = (elapsed - loopIndex * duration) / duration;
			bool backward = loopType == LoopType.Yoyo && (loopIndex % 2) == 1;
			ApplyFraction(Evaluate(backward ? 1f - local : local));
			return false;
		}

		/// <summary>Where the tween rests after its last loop: an even number of yoyo loops ends at the start.</summary>
		private float FinalFraction(int loopCount)
		{
			if (loopType == LoopType.Yoyo && loopCount > 0 && loopCount % 2 == 0)
			{
				return 0f;
			}
			return 1f;
		}

		/// <summary>Stops the tween; with complete it first jumps to its end value and fires OnComplete.</summary>
		internal void DoKill(bool complete)
		{
			if (!isActive)
			{
				return;
			}
			if (complete)
			{
				if (!started)
				{
					started = true;
					Startup();
				}
				ApplyFraction(Evaluate(FinalFraction(loops == 0 ? 1 : loops)));
				isActive = false;
				if (onComplete != null)
				{
					onComplete();
				}
			}
			isActive = false;
			DOTween.Remove(this);
		}

		private float Evaluate(float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InQuad:
					return t * t;
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.InOutQuad:
					return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.InBack:
					return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 1f;
				default:
					throw new ArgumentOutOfRangeException("ease", ease, "Unsupported ease");
			}
		}
	}

	/// <summary>A tween that drives one value from its start to an end value.</summary>
	public abstract class Tweener : Tween
	{
	}

	/// <summary>The Tweener for one value type, read and written through getter and setter.</summary>
	internal sealed class TweenerCore<T> : Tweener
	{
		private readonly DOGetter<T> getter;
		private readonly DOSetter<T> setter;
		private readonly Func<T, T, float, T> lerp;
		private readonly Func<T, T, T> resolveEnd;
		private readonly T endValue;
		private T startValue;
		private T endValueUsed;

		/// <param name="resolveEnd">Optional: turns (start, end) into the end actually used, read at start-up.</param>
		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> resolveEnd = null)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.resolveEnd = resolveEnd;
		}

		internal override void Startup()
		{
			startValue = getter();
			endValueUsed = resolveEnd != null ? resolveEnd(startValue, endValue) : endValue;
		}

		internal override void ApplyFraction(float easedFraction)
		{
			setter(lerp(startValue, endValueUsed, easedFraction));
		}
	}
}
