/*
 * Toggled wrapper for a label effect that defaults to None and disabled, so no effect is applied.
 */
using UnityEngine;

namespace BradaNo.Tools.NGUI
{
    [System.Serializable]
    public class ToggledLabelEffect : ToggledValue<UILabel.Effect>
    {
        public ToggledLabelEffect(UILabel.Effect effect = UILabel.Effect.None, bool enabled = false) : base(effect, enabled)
        {
        }
    }
}
