/*
 * Toggled wrapper for a widget pivot, defaulting to TopLeft with the toggle disabled.
 */
using UnityEngine;

namespace BradaNo.Tools.NGUI
{
    [System.Serializable]
    public class ToggledPivot : ToggledValue<UIWidget.Pivot>
    {
        public ToggledPivot(UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft, bool enabled = false)
			: base(pivot, enabled)
        {
        }
    }
}
