// The menus laid out as a scene file would place them, in its plainest form: on the GUI layer, in front of the GUI camera, each interactable's selection box apart from the others.
using System.Collections.Generic;
using UnityEngine;
using static Host.Loader;

namespace Host
{
	/// <summary>
	/// Each popup stands in front of the GUI camera at the distance where one unit is one pixel of the
	/// screen; its interactables, in the order they are made, fill a grid of cells, each with a
	/// selection box of its own. A grid the code lays out (its clones beside the template) takes a row,
	/// and the level map's node points (where the code puts its mission items) take a cell each.
	/// </summary>
	public static class MenuLayout
	{
		/// <summary>The menus' layer: Unity's built-in layer 5, "UI".</summary>
		public const int GUILayer = 5;

		private const float CellWidth = 200f;
		private const float CellHeight = 100f;
		private const float BoxWidth = 180f;
		private const float BoxHeight = 80f;
		private const int Columns = 6;

		/// <summary>Cells a slider's track spans.</summary>
		private const int SliderCells = 3;

		/// <summary>The rows' heights, top to bottom. The centre line is left to the results' footer, which the code spreads across its background there.</summary>
		private static readonly float[] Rows = { 300f, 200f, 100f, -100f, -200f, -300f };

		/// <summary>The GUI's objects go on the GUI layer and its popups are laid out in view of the camera, which GUIManager keeps at the GUI's origin.</summary>
		public static void LayOut(GameObject gui, Camera camera)
		{
			foreach (Transform t in gui.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.layer = GUILayer;
			}
			// The templates that the code clones stand in the grids that lay their clones out.
			foreach (GUISelectionPanel panel in gui.GetComponentsInChildren<GUISelectionPanel>(true))
			{
				Get<Component>(panel, "itemTemplate").transform.SetParent(Get<UIGrid>(panel, "itemGrid").transform, false);
			}
			foreach (GUIRiderInfoPanel panel in gui.GetComponentsInChildren<GUIRiderInfoPanel>(true))
			{
				Get<Component>(panel, "statTemplate").transform.SetParent(Get<UIGrid>(panel, "statGrid").transform, false);
			}
			// A slider's selection box is its track, where it reads the mouse's press.
			foreach (GUISlider slider in gui.GetComponentsInChildren<GUISlider>(true))
			{
				Object.DestroyImmediate(Get<BoxCollider>(slider, "sliderBackgroundCollider").gameObject);
				Set(slider, "sliderBackgroundCollider", slider.selectionCollider);
			}
			foreach (GUIInteractable interactable in gui.GetComponentsInChildren<GUIInteractable>(true))
			{
				float width = interactable is GUISlider ? SliderCells * CellWidth - (CellWidth - BoxWidth) : BoxWidth;
				interactable.selectionCollider.size = new Vector3(width, BoxHeight, 1f);
			}
			// The results' footer is spread across the background's width.
			Get<UISprite>(gui.GetComponentInChildren<QuickRaceResultsMenu>(true), "background").width = 640;

			float distance = 0.5f * camera.pixelHeight / Mathf.Tan(0.5f * camera.fieldOfView * Mathf.Deg2Rad);
			foreach (GUIPopup popup in gui.GetComponentsInChildren<GUIPopup>(true))
			{
				popup.transform.localPosition = new Vector3(0f, 0f, distance);
				QuickRaceLevelSelectMenu levelMap = popup as QuickRaceLevelSelectMenu;
				HashSet<Transform> nodePoints = new HashSet<Transform>(levelMap != null ? Get<Transform[]>(levelMap, "levelNodePoints") : new Transform[0]);
				int cell = 0;
				foreach (Transform child in popup.transform)
				{
					Place(popup.transform, child, nodePoints, ref cell);
				}
			}
		}

		/// <summary>Gives the object, and then what it holds, the next free cells.</summary>
		private static void Place(Transform popup, Transform t, HashSet<Transform> nodePoints, ref int cell)
		{
			// The level map's mission items are moved onto its node points by the code.
			if (t.GetComponent<GUIQuickRaceListItem>() != null)
			{
				return;
			}
			UIGrid grid = t.GetComponent<UIGrid>();
			if (grid != null)
			{
				if (grid.GetComponentInChildren<GUIInteractable>(true) != null)
				{
					grid.cellWidth = CellWidth;
					grid.cellHeight = CellHeight;
					t.position = popup.TransformPoint(Take(ref cell, Columns, 0));
				}
				return;
			}
			GUIInteractable interactable = t.GetComponent<GUIInteractable>();
			if (interactable != null || nodePoints.Contains(t))
			{
				int span = interactable is GUISlider ? SliderCells : 1;
				t.position = popup.TransformPoint(Take(ref cell, span, span / 2));
			}
			foreach (Transform child in t)
			{
				Place(popup, child, nodePoints, ref cell);
			}
		}

		/// <summary>The popup's point of the given cell among the next span cells in one row; they are taken.</summary>
		private static Vector3 Take(ref int cell, int span, int at)
		{
			if (cell % Columns + span > Columns)
			{
				cell += Columns - cell % Columns;
			}
			int first = cell;
			cell += span;
			return new Vector3(((first + at) % Columns - 0.5f * (Columns - 1)) * CellWidth, Rows[(first + at) / Columns], 0f);
		}
	}
}
