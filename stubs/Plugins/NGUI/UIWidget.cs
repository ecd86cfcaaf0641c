// Stand-in for NGUI: UIWidget, a rectangle of given size, pivot, colour, alpha and depth.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	/// <summary>Custom hit test of a world position; null means the whole rectangle counts.</summary>
	public delegate bool HitCheck(Vector3 worldPos);

	public HitCheck hitCheck;

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = Mathf.Clamp01(value); }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	/// <summary>Changing the pivot moves the transform so the rectangle stays where it was.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value)
			{
				return;
			}
			Vector2 before = NGUIMath.GetPivotOffset(mPivot);
			Vector2 after = NGUIMath.GetPivotOffset(value);
			mPivot = value;
			Vector3 ownShift = new Vector3((after.x - before.x) * mWidth, (after.y - before.y) * mHeight, 0f);
			Vector3 worldShift = transform.TransformVector(ownShift);
			Transform parent = transform.parent;
			transform.localPosition += parent != null ? parent.InverseTransformVector(worldShift) : worldShift;
		}
	}

	/// <summary>Sets the pivot without moving the transform.</summary>
	public Pivot rawPivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>Visible when enabled, active in the hierarchy and not faded out through its parents.</summary>
	public bool isVisible
	{
		get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; }
	}

	/// <summary>World positions of the corners: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector2 offset = NGUIMath.GetPivotOffset(mPivot);
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[]
			{
				transform.TransformPoint(new Vector3(x0, y0, 0f)),
				transform.TransformPoint(new Vector3(x0, y1, 0f)),
				transform.TransformPoint(new Vector3(x1, y1, 0f)),
				transform.TransformPoint(new Vector3(x1, y0, 0f)),
			};
		}
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>Nothing is cached here (alpha and visibility are computed on each read), so there is nothing to refresh.</summary>
	public void Invalidate(bool includeChildren)
	{
	}

	/// <summary>This stand-in has no anchors: size, pivot and position are already what was set.</summary>
	public void UpdateAnchors()
	{
	}
}
