/*
 * Builds and scrolls a horizontal list of selectable items cloned from a template. Initialize
 * creates one SelectionItem per unlockable and works out how many fit in the scroll panel.
 * SetDisplayed then highlights the chosen entry and calls ScrollToItem with a 1-based index.
 * ScrollToItem tweens the scroll view's horizontal drag amount, a value from 0 to 1, so the item
 * comes into view, and moves the thumb sprite under it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using BradaNo;
using BradaNo.Tools;
using UnityEngine;
using UnityEngine.UI;

public class GUISelectionPanel : MonoBehaviour
{
    /// <summary>
    /// Holds one entry's data; the GUISelectionItem widget's Initialize is put off until the first
    /// UpdateDisplay, although the button is initialized at construction.
    /// </summary>
    public class SelectionItem
    {
        public readonly GUISelectionItem statDisplay;
        public readonly string name;
        public readonly SpriteReference spriteReference;
        public readonly Action<int> itemClickEvent;
        public readonly int itemIndex;
        private bool isInit;
        public SelectionItem(GUISelectionItem statTemplate,string name,SpriteReference spriteReference,Action<int> itemClickEvent,int itemIndex)
        {
            this.name = name;
            this.spriteReference = spriteReference;
            this.itemClickEvent = itemClickEvent;
            this.itemIndex=itemIndex;
            GameObject statObject = NGUITools.AddChild(statTemplate.transform.parent.gameObject,statTemplate.gameObject);
            statDisplay=statObject.GetComponent<GUISelectionItem>();

            statDisplay.itemButton.Initialize();
        }
        
        public void UpdateDisplay(bool isSelected)
        {
            if(!isInit)
            {
                statDisplay.Initialize(name,this.spriteReference,this.itemClickEvent,this.itemIndex);
                isInit=true;
            }

            statDisplay.SetState(isSelected);
        }
    }

    [SerializeField]
    private UISprite thumbSprite;
    [SerializeField]
    private GUISelectionItem itemTemplate;
    [SerializeField]
    private UIGrid itemGrid;
    [SerializeField]
    private GUIAnimator guiAnimator;
    [SerializeField]
    private UIPanel scrollPanel;

    [HideInInspector]
    public SelectionItem[] items;
    private int currentScrollIndex;
    public UIScrollView scrollView;
    public GUIAnimator GUIAnimator
    {
        get
        {
            return this.guiAnimator;
        }
    }
    
    public void SetDisplayed(int value)
    {
        

        for(int i=0;i<items.Length;i++)
        {
            bool selected=i==value;
            items[i].UpdateDisplay(selected);

            if(selected)
                this.items[i].statDisplay.itemSprite.transform.localScale=Vector3.one*highlightScale;
            else
                this.items[i].statDisplay.itemSprite.transform.localScale=Vector3.one;
        }

        // Items are 0-based here, while ScrollToItem counts from 1.
        ScrollToItem(value+1);
    }

    private bool isInitialized;
    public void Initialize(List<IUnlockableNew> itemsList,Action<int> clickEvent)
    {
        if (this.isInitialized)
        {
            return;
        }
        this.isInitialized = true;
        List<SelectionItem> list = new List<SelectionItem>();

        for(int i=0;i<itemsList.Count;i++)
        {
            list.Add(new SelectionItem(this.itemTemplate,itemsList[i].ItemName,itemsList[i].Sprite,clickEvent,i));
        }
        

        
        this.items = list.ToArray();
        this.itemTemplate.gameObject.SetActive(false);
        this.itemGrid.Reposition();
        totalItemsCount=this.items.Length;
        // Sets how many whole cells fit in the panel; for example, a width of 800 with 150-wide
        // cells gives 5.
        totalItemsCanShow=Mathf.FloorToInt(scrollPanel.width/itemGrid.cellWidth);
        startShowItemIndex=1;
        endShowItemIndex=totalItemsCanShow;

        thumbSprite.transform.parent=this.transform;
        thumbSprite.transform.localPosition=new Vector3(0,-scrollPanel.height/2+thumbSprite.width/2f,0);

        // When every item fits, the content is centered at drag 0. The visible range then covers
        // all items, so ScrollToItem never takes a branch that divides by
        // totalItemsCount-totalItemsCanShow.
        if(totalItemsCanShow>=totalItemsCount)
        {
            scrollView.contentPivot=UIWidget.Pivot.Center;
            scrollView.SetDragAmount(0,0f,false);
        }
        else
        {
            scrollView.contentPivot=UIWidget.Pivot.Left;
            scrollView.ResetPosition();
        }         
    }

    private float DragAmount
    {
        get{return this.dragAmount;}
        // Each assignment, including every tween step, pushes the new value into the scroll view.
        set{this.dragAmount=value;
        
        scrollView.SetDragAmount(this.dragAmount,0,false);}
          
    }

    [SerializeField]
    private float highlightScale=1.05f;

    public void ScrollToItem(int index)
    {
        // Clamps to 1..totalItemsCount, and asking for the index already shown does nothing.
        index=Mathf.Clamp(index,1,totalItemsCount);

        if(index==currentScrollIndex)
            return;
           
        DragAmount = scrollView.GetDragAmountX();
        currentScrollIndex=index;
        int outsideOffset=0;
        // Converts the drag amount into the first visible item. With 10 items, 4 visible and drag
        // 0.5, the offset is 3, so items 4..7 are on screen.
        int shownItemStartIndex=Mathf.RoundToInt(DragAmount*(totalItemsCount-totalItemsCanShow));
        startShowItemIndex=shownItemStartIndex+1;
        endShowItemIndex=shownItemStartIndex+totalItemsCanShow;

        float finalDragTarget=DragAmount;

        // Moves the drag only by the number of items outside the visible range. In the same case,
        // index 9 is 2 beyond item 7, so the target is 0.5+2/6 ≈ 0.83.
        if(index>endShowItemIndex)
        {
            outsideOffset=index-endShowItemIndex;
            finalDragTarget=(float)outsideOffset/(float)(totalItemsCount-totalItemsCanShow)+DragAmount;
        }
        else if(index<startShowItemIndex)
        {
            outsideOffset=startShowItemIndex-index;
            finalDragTarget=DragAmount-(float)outsideOffset/(float)(totalItemsCount-totalItemsCanShow);
        }

        DOTween.To(()=>DragAmount,x=>DragAmount=x,finalDragTarget,0.5f);

        // The thumb is parented under the selected item and centered on it horizontally.
        thumbSprite.transform.parent=items[currentScrollIndex-1].statDisplay.transform;
        thumbSprite.transform.SetLocalX(0);
    }

    float dragAmount;

    int totalItemsCount;
    int totalItemsCanShow;

    int startShowItemIndex;
    int endShowItemIndex;
}
