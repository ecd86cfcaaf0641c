// Stand-in for NGUI: NGUITools, helpers to add children, find components above and order widgets for raycasts.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Clones the prefab under the parent with a reset local transform and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>The first T on the object or one of its parents, or null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T component = t.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}

	/// <summary>Draw order of the object for raycasts: the widget's own depth, or else the lowest depth of the
	/// enabled widgets below it; each depth counts its panel's depth a thousand times. 0 without widgets.</summary>
	public static int CalculateRaycastDepth(GameObject go)
	{
		UIWidget own = go.GetComponent<UIWidget>();
		if (own != null)
		{
			return RaycastDepth(own);
		}

		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
		{
			return 0;
		}
		int depth = int.MaxValue;
		for (int i = 0; i < widgets.Length; ++i)
		{
			if (widgets[i].enabled)
			{
				depth = Mathf.Min(depth, RaycastDepth(widgets[i]));
			}
		}
		return depth;
	}

	private static int RaycastDepth(UIWidget widget)
	{
		UIPanel panel = FindInParents<UIPanel>(widget.gameObject);
		return panel != null ? panel.depth * 1000 + widget.depth : widget.depth;
	}
}
