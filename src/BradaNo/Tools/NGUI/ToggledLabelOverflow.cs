/*
 * Toggled wrapper for a label's overflow method; it defaults to ShrinkContent, but the toggle
 * itself starts disabled.
 */
using UnityEngine;

namespace BradaNo.Tools.NGUI
{
    [System.Serializable]
    public class ToggledLabelOverflow : ToggledValue<UILabel.Overflow>
    {
        public ToggledLabelOverflow(UILabel.Overflow overflow = UILabel.Overflow.ShrinkContent, bool enabled = false)
			: base(overflow, enabled)
        {
        }
    }
}
