// Stand-in for NGUI: UIRect, the base of widgets and panels (alpha and the alpha seen through the parents).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>This rectangle's own alpha.</summary>
	public abstract float alpha { get; set; }

	/// <summary>Own alpha times the final alpha of the nearest UIRect above (the rect that holds this one).</summary>
	public float finalAlpha
	{
		get
		{
			UIRect parentRect = ParentRect();
			return parentRect != null ? alpha * parentRect.finalAlpha : alpha;
		}
	}

	private UIRect ParentRect()
	{
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			UIRect rect = t.GetComponent<UIRect>();
			if (rect != null)
			{
				return rect;
			}
		}
		return null;
	}
}
