// Stand-in for NGUI: UIButtonColor, a button's visual state.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	[SerializeField] protected State mState = State.Normal;

	/// <summary>Switches to the state; there is no colour tween here, so immediate or not the state is set at once.</summary>
	public void SetState(State state, bool immediate)
	{
		mState = state;
	}
}
