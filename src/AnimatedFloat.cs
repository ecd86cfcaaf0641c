using System;
using DG.Tweening;

/// <summary>
/// A float eased toward Target over Duration, each step pushed through the setter. It runs on
/// unscaled time, so it can fade Time.timeScale itself.
/// </summary>
public class AnimatedFloat
{
	public const float DefaultDuration = 0.25f;

	private readonly Action<float> setter;
	private float value;
	private float target;
	private Tweener tweener;

	public AnimatedFloat(float initialValue, Action<float> setter, float? duration = null)
	{
		this.value = initialValue;
		this.target = initialValue;
		this.setter = setter;
		this.Duration = duration ?? DefaultDuration;
	}

	public float Duration { get; set; }

	/// <summary>
	/// Setting the value stops any animation and pushes the value through the setter at once.
	/// </summary>
	public float Value
	{
		get { return this.value; }
		set
		{
			this.IsAnimating = false;
			Push(value);
		}
	}

	/// <summary>
	/// Setting the target starts easing the value toward it from where it is now.
	/// </summary>
	public float Target
	{
		get { return this.target; }
		set
		{
			this.IsAnimating = false;
			this.target = value;
			if (this.Duration <= 0f)
			{
				Push(value);
				return;
			}
			this.tweener = DOTween.To(() => this.value, Push, value, this.Duration)
				.SetEase(Ease.InOutQuad)
				.SetUpdate(true)
				.OnComplete(() => this.tweener = null);
		}
	}

	/// <summary>
	/// True while the value is moving; setting it false stops the value where it is.
	/// </summary>
	public bool IsAnimating
	{
		get { return this.tweener != null; }
		set
		{
			if (!value && this.tweener != null)
			{
				Tweener running = this.tweener;
				this.tweener = null;
				running.Kill();
			}
		}
	}

	private void Push(float newValue)
	{
		this.value = newValue;
		this.setter(newValue);
	}
}
