// Stand-in for NGUI: NGUIMath, widget bounds and pivot offsets.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Bounds, in relativeTo's local space, of the corners of the widgets at and below content
	/// (inactive and disabled ones too when considerInactive). Empty bounds at the origin without widgets.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (relativeTo == null || content == null)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}

		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>(considerInactive);
		bool found = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget widget = widgets[i];
			if (!considerInactive && !widget.enabled)
			{
				continue;
			}
			Vector3[] corners = widget.worldCorners;
			for (int c = 0; c < corners.Length; ++c)
			{
				Vector3 point = relativeTo.InverseTransformPoint(corners[c]);
				if (!found)
				{
					min = point;
					max = point;
					found = true;
				}
				else
				{
					min = Vector3.Min(min, point);
					max = Vector3.Max(max, point);
				}
			}
		}

		if (!found)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>Where the pivot sits in the rectangle: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
	internal static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
	{
		float x;
		float y;
		switch (pivot)
		{
			case UIWidget.Pivot.TopLeft: x = 0f; y = 1f; break;
			case UIWidget.Pivot.Top: x = 0.5f; y = 1f; break;
			case UIWidget.Pivot.TopRight: x = 1f; y = 1f; break;
			case UIWidget.Pivot.Left: x = 0f; y = 0.5f; break;
			case UIWidget.Pivot.Right: x = 1f; y = 0.5f; break;
			case UIWidget.Pivot.BottomLeft: x = 0f; y = 0f; break;
			case UIWidget.Pivot.Bottom: x = 0.5f; y = 0f; break;
			case UIWidget.Pivot.BottomRight: x = 1f; y = 0f; break;
			default: x = 0.5f; y = 0.5f; break;
		}
		return new Vector2(x, y);
	}
}
