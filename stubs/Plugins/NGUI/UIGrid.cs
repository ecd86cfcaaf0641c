// Stand-in for NGUI: UIGrid, lays its children out in cells along rows or columns.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	/// <summary>Cells per row (Horizontal) or per column (Vertical); 0 means one unbroken line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Inactive children take no cell.</summary>
	public bool hideInactive = true;

	/// <summary>The children that take part in the layout, in layout order.</summary>
	public BetterList<Transform> GetChildList()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}
		if (sorting == Sorting.Alphabetic)
		{
			// A stable sort, so children with the same name keep their sibling order.
			Transform[] sorted = children.ToArray();
			int[] order = new int[sorted.Length];
			for (int i = 0; i < order.Length; ++i)
			{
				order[i] = i;
			}
			System.Array.Sort(order, (a, b) =>
			{
				int byName = string.CompareOrdinal(sorted[a].name, sorted[b].name);
				return byName != 0 ? byName : a.CompareTo(b);
			});
			children.Clear();
			foreach (int index in order)
			{
				children.Add(sorted[index]);
			}
		}

		BetterList<Transform> list = new BetterList<Transform>();
		foreach (Transform child in children)
		{
			list.Add(child);
		}
		return list;
	}

	/// <summary>Places the children cell by cell (x grows right, y grows down) and then shifts them all so the
	/// pivot point of the laid-out block sits on the grid's origin. Each child keeps its local z.</summary>
	public void Reposition()
	{
		BetterList<Transform> list = GetChildList();
		int column = 0;
		int line = 0;
		int maxColumn = 0;
		int maxLine = 0;

		for (int i = 0; i < list.size; ++i)
		{
			Transform child = list[i];
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * column, -cellHeight * line, z)
				: new Vector3(cellWidth * line, -cellHeight * column, z);

			maxColumn = Mathf.Max(maxColumn, column);
			maxLine = Mathf.Max(maxLine, line);
			++column;
			if (maxPerLine > 0 && column >= maxPerLine)
			{
				column = 0;
				++line;
			}
		}

		if (pivot == UIWidget.Pivot.TopLeft || list.size == 0)
		{
			return;
		}

		// Extent of the block from the first cell's centre to the last cell's centre.
		float spanX = arrangement == Arrangement.Horizontal ? maxColumn * cellWidth : maxLine * cellWidth;
		float spanY = arrangement == Arrangement.Horizontal ? maxLine * cellHeight : maxColumn * cellHeight;
		Vector2 offset = NGUIMath.GetPivotOffset(pivot);
		float shiftX = Mathf.Lerp(0f, spanX, offset.x);
		float shiftY = Mathf.Lerp(-spanY, 0f, offset.y);

		for (int i = 0; i < list.size; ++i)
		{
			Transform child = list[i];
			Vector3 position = child.localPosition;
			position.x -= shiftX;
			position.y -= shiftY;
			child.localPosition = position;
		}
	}
}
