/*
 * Arranges the child GUIScrollViewItems in a single vertical column inside a clipped NGUI panel,
 * sizes a scrollbar thumb to match, and scrolls so that a chosen item is visible. Initialize must
 * run first. It collects the items, hooks each one's onItemSelected to ListItemSelected with that
 * item's index, sizes the cells, and finally calls ScrollToItem(0). ScrollToItem moves the panel
 * and the thumb only when the target index changes, but it always recomputes which items are
 * visible and sets each item's interactivity from that.
 */
using SGF;
using BradaNo.Tools;
using System.Collections.Generic;
using UnityEngine;

public class GUIScrollView : MonoBehaviour
{
    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private UIPanel scrollPanel;

    [SerializeField]
    private UISprite scrollbarThumbSprite;

    /// <summary>
    /// A value of -1 matches no index, so the next ScrollToItem always recomputes the scroll.
    /// </summary>
    private int currentScrollIndex = -1;

    private List<GUIScrollViewItem> scrollViewItems = new List<GUIScrollViewItem>(20);

    public void Initialize()
    {
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.pivot = UIWidget.Pivot.Top;
        // Alphabetic sorting orders the children by name, and that order sets the item indices
        // used everywhere else.
        grid.sorting = UIGrid.Sorting.Alphabetic;
        // Hiding inactive children keeps the deactivated, unsupported children from taking up
        // cells.
        grid.hideInactive = true;

        // The clip region stores its centre in x and y and its size in z and w.
        float clipBoundsHeight = scrollPanel.baseClipRegion.w;
        float clipBoundsWidth = scrollPanel.baseClipRegion.z;
        float clipBoundsYOffset = scrollPanel.baseClipRegion.y;

        BetterList<Transform> childList = grid.GetChildList();
        bool hasWrongChild = false;

        scrollViewItems.Clear();
        for (int index = 0; index < childList.size; ++index)
        {
            GUIScrollViewItem scrollViewItem = childList[index].GetComponent<GUIScrollViewItem>();
            if (scrollViewItem != null)
            {
                scrollViewItems.Add(scrollViewItem);
                int itemIndex = scrollViewItems.Count - 1;

                // itemIndex is declared inside the loop, so each delegate captures its own index
                // and not a shared counter.
                scrollViewItem.onItemSelected = delegate(bool isSelected, int playerIndex)
                {
                    ListItemSelected(itemIndex, isSelected);
                };
            }
            else
            {
                childList[index].gameObject.SetActive(false);
                if (!hasWrongChild)
                {
                    hasWrongChild = true;
                    // The warning is logged only once per Initialize, however many wrong children
                    // there are.
                    Debuger.LogWarning("Setup-Scroll view has children that are not " + typeof(GUIScrollViewItem) + ". This is not supported.");
                }
            }
        }

        if (scrollViewItems.Count > 0)
        {
            // The first item decides the cell height for every row, taken from its bounds widget
            // if one is set, or else from its measured widget bounds.
            if (scrollViewItems.Count > 0 && scrollViewItems[0].boundsWidget != null)
            {
                grid.cellHeight = scrollViewItems[0].boundsWidget.height;
            }
            else
            {
                Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(grid.transform, scrollViewItems[0].transform, true);
                if (bounds.size.y > 0)
                {
                    grid.cellHeight = bounds.size.y;
                }
                else
                {
                    Debuger.LogWarning("Failed to set scroll view grid.cellHeight.");
                }
            }
            grid.cellWidth = clipBoundsWidth;
            grid.Reposition();
        }

        // This sets the grid's top from the clip height, the cell height and the clip offset; for
        // example, a 400 clip, a 100 cell and an offset of 0 give 0.5 × (400 − 100) = 150.
        int gridTopY = Mathf.FloorToInt(0.5f * (clipBoundsHeight - grid.cellHeight) + clipBoundsYOffset);
        grid.transform.SetLocalY(gridTopY);

        float contentHeight = (float)scrollViewItems.Count * grid.cellHeight;
        float clipHeight = scrollPanel.finalClipRegion.w;

        // Short lists are treated as exactly filling the view, so the thumb grows to the full clip
        // height and the division below never sees a content height smaller than the clip.
        if (contentHeight < clipHeight)
        {
            contentHeight = clipHeight;
        }

        // For example, a 400 clip over 1000 of content gives a thumb 400 × 400 / 1000 = 160 tall.
        scrollbarThumbSprite.height = Mathf.RoundToInt(clipHeight * clipHeight / contentHeight);

        currentScrollIndex = -1;
        // currentScrollIndex is reset so that scrolling to item 0 runs in full even if 0 was the
        // last target.
        ScrollToItem(0);
    }

    public void ScrollToItem(int index)
    {
        int numberOfItems = scrollViewItems.Count;
        index = Mathf.Clamp(index, 0, numberOfItems - 1);

        // The scroll position grows as the view moves down the list, because it is the negated y
        // of the clip offset.
        float scrollPosition = -scrollPanel.clipOffset.y;
        float clipHeight = scrollPanel.finalClipRegion.w;

        if (index != currentScrollIndex)
        {
            currentScrollIndex = index;

            // find desired scroll offset
            float desiredScrollPosition = scrollPosition;

            // if bottom of current item is above scrollBottomSoftBorderY, set desired scroll position to just below current target
            float scrollBottomSoftBorderY = scrollPanel.height - scrollPanel.clipSoftness.y - 1f;
            // For example, with 100 cells, a panel 400 high and a softness of 20, the border is
            // 379; item 5's bottom gives 600 − 379 = 221, so from position 0 the view scrolls to
            // 221.
            float currentItemBottom = ((index + 1) * grid.cellHeight) - scrollBottomSoftBorderY;
            if (scrollPosition < currentItemBottom)
            {
                desiredScrollPosition = Mathf.CeilToInt(currentItemBottom);
            }

            // if top of item is below scroll view, set desired scroll position to the top of the item
            float currentItemTop = index * grid.cellHeight;
            // The top check runs second, so it wins when both apply and the top of the item stays
            // in view.
            if (scrollPosition > currentItemTop)
            {
                desiredScrollPosition = Mathf.FloorToInt(currentItemTop);
            }

            // find scrollbar thumb desired position
            float maxScrollPosition = (float)scrollViewItems.Count * grid.cellHeight;
            float scrollbarThumbLocalY = 0f;
            float maxScrollbarRange = maxScrollPosition - clipHeight;
            if (maxScrollbarRange > 0f)
            {
                float visibleSlotHeight = clipHeight - scrollbarThumbSprite.height;
                // At position 0 the thumb sits half the free slot above centre, and at the maximum
                // scroll it sits half below; for example, a 240 slot at half range gives 0.
                scrollbarThumbLocalY = visibleSlotHeight * (0.5f - desiredScrollPosition / maxScrollbarRange);
            }

            // update thumb position
            scrollbarThumbSprite.transform.SetLocalY(scrollbarThumbLocalY);

            // if the scroll should change
            if (desiredScrollPosition != scrollPosition)
            {
                scrollPosition = desiredScrollPosition;

                // Moving the panel up while shifting its clip offset down by the same amount keeps
                // the clip area fixed on screen while the content slides, and Invalidate refreshes
                // the drawn widgets.
                scrollPanel.clipOffset = -desiredScrollPosition * Vector2.up;
                scrollPanel.transform.localPosition = desiredScrollPosition * Vector2.up;
                scrollPanel.Invalidate(true);
            }
        }

        const float visibilityBuffer = 0.1f;

        // hide list items that are no longer visible
        float lowerVisibleBorder = scrollPosition - visibilityBuffer;
        // For example, at position 221 with a 400 clip and 100 cells, the visible range is
        // floor(2.209) = 2 to ceil(6.211) = 7, clamped to the list.
        float lowerIndexLimit = lowerVisibleBorder / grid.cellHeight;
        int firstVisibleScrollViewItemIndex = Mathf.Max(Mathf.FloorToInt(lowerIndexLimit), 0);

        float upperIndexLimit = (scrollPosition + clipHeight + visibilityBuffer) / grid.cellHeight;
        int lastVisibleScrollViewItemIndex = Mathf.Min(Mathf.CeilToInt(upperIndexLimit), numberOfItems - 1);
		
		//Loop must increment from lowest number (first visible item) to highest number (last visible item)
        for (int i = 0; i < firstVisibleScrollViewItemIndex; ++i)
        {
            // Items out of view stay interactive only while cullWhenNotVisible is false.
            scrollViewItems[i].SetInteractive(!scrollViewItems[i].cullWhenNotVisible);
        }
		
		//Loop must increment from lowest number (first visible item) to highest number (last visible item)
        for (int i = firstVisibleScrollViewItemIndex; i <= lastVisibleScrollViewItemIndex; ++i)
        {
            scrollViewItems[i].SetInteractive(true);
        }
		
		//Loop must increment from lowest number (first visible item) to highest number (last visible item)
        for (int i = lastVisibleScrollViewItemIndex + 1; i < numberOfItems; ++i)
        {
            scrollViewItems[i].SetInteractive(!scrollViewItems[i].cullWhenNotVisible);
        }
    }

    private void ListItemSelected(int index, bool isSelected)
    {
        // A selected item is kept interactive even when scrolled out of view, and it becomes
        // cullable again once deselected.
        scrollViewItems[index].cullWhenNotVisible = !isSelected;

        if (isSelected)
        {
            ScrollToItem(index);
        }
    }
}
