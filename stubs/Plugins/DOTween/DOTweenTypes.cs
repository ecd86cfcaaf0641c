// Stand-in for DOTween (DG.Tweening): the enums and delegates that src/ names.
namespace DG.Tweening
{
	/// <summary>Easing curves; only the ones src/ uses.</summary>
	public enum Ease
	{
		Linear,
		InQuad,
		OutQuad,
		InOutQuad,
		InBack,
		OutBack
	}

	/// <summary>How a looping tween starts each new loop.</summary>
	public enum LoopType
	{
		/// <summary>Each loop jumps back to the start value.</summary>
		Restart,
		/// <summary>Loops alternate forward and backward.</summary>
		Yoyo
	}

	public delegate void TweenCallback();

	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T value);
}
