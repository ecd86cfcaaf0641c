// Stand-in for NGUI: UIScrollView, keeps its content pivot and drag amount (0..1 along each axis).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	[SerializeField] private Vector2 mDragAmount = Vector2.zero;

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		mDragAmount = new Vector2(x, y);
	}

	public float GetDragAmountX()
	{
		return mDragAmount.x;
	}

	/// <summary>Drags the content back to its pivot: left/centre/right give x 0/0.5/1, top/centre/bottom give y 0/0.5/1.</summary>
	public void ResetPosition()
	{
		Vector2 offset = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(offset.x, 1f - offset.y, false);
	}
}
