/*
 * The base for scroll view entries: GUIScrollView fills onItemSelected and calls these empty
 * virtual hooks for visibility and reuse.
 */
using UnityEngine;
using BradaNo.Tools;
using System;

public class GUIScrollViewItem : MonoBehaviour, IResetable
{
    public UIWidget boundsWidget;
    
    public Action<bool,int> onItemSelected;

    [NonSerialized]
    public bool cullWhenNotVisible = true;

    public virtual void SetInteractive(bool isInteractive)
    {
    }

    public virtual void Reset()
    {
    }
}
