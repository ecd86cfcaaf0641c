/*
 * Toggled wrapper for a label's crispness setting, defaulting to Never and disabled, which matches
 * TextStyle's default.
 */
using UnityEngine;

namespace BradaNo.Tools.NGUI
{
    [System.Serializable]
    public class ToggledLabelCrispness : ToggledValue<UILabel.Crispness>
    {
        public ToggledLabelCrispness(UILabel.Crispness crispness = UILabel.Crispness.Never, bool enabled = false) : base(crispness, enabled)
        {
        }
    }
}
