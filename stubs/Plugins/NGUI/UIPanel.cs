// Stand-in for NGUI: UIPanel, a group of widgets with its own alpha, depth and clip region.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] private float mAlpha = 1f;
	[SerializeField] private int mDepth = 0;
	// Clip rectangle in the panel's local space: centre x, centre y, width, height. A zero size means no clipping.
	[SerializeField] private Vector4 mClipRange = Vector4.zero;
	[SerializeField] private Vector2 mClipOffset = Vector2.zero;
	[SerializeField] private Vector2 mClipSoftness = new Vector2(4f, 4f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>The clip region moved by the clip offset; without clipping, the whole view centred on the panel.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (!clips)
			{
				Vector2 view = ViewSize();
				return new Vector4(0f, 0f, view.x, view.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public float width
	{
		get { return clips ? mClipRange.z : ViewSize().x; }
	}

	public float height
	{
		get { return clips ? mClipRange.w : ViewSize().y; }
	}

	/// <summary>Nothing is cached here (alpha and clipping are read live), so there is nothing to refresh.</summary>
	public void Invalidate(bool includeChildren)
	{
	}

	internal bool clips
	{
		get { return mClipRange.z > 0f && mClipRange.w > 0f; }
	}

	/// <summary>True when the world position lies inside the clip region (always true without clipping).</summary>
	internal bool Contains(Vector3 worldPos)
	{
		if (!clips)
		{
			return true;
		}
		Vector4 region = finalClipRegion;
		Vector3 local = transform.InverseTransformPoint(worldPos);
		return Mathf.Abs(local.x - region.x) <= 0.5f * region.z && Mathf.Abs(local.y - region.y) <= 0.5f * region.w;
	}

	// The screen in UI units: the nearest UIRoot's active height, and the width at the screen's aspect.
	private Vector2 ViewSize()
	{
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root == null || screenHeight <= 0f)
		{
			return new Vector2(screenWidth, screenHeight);
		}
		float uiHeight = root.activeHeight;
		return new Vector2(screenWidth * uiHeight / screenHeight, uiHeight);
	}
}
