/*
 * Toggled wrapper for an NGUI font that defaults to no font and disabled.
 */
using UnityEngine;

namespace BradaNo.Tools.NGUI
{
    [System.Serializable]
    public class ToggledFont : ToggledValue<UIFont>
    {
        public ToggledFont(UIFont font = null, bool enabled = false) : base(font, enabled)
        {
        }
    }
}
