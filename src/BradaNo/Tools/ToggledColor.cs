/*
 * Toggled color; the constructor without a color starts at white rather than the type's default of
 * transparent black.
 */
using UnityEngine;

namespace BradaNo.Tools
{
    [System.Serializable]
    public class ToggledColor : ToggledValue<Color>
    {
		public ToggledColor(bool enabled = false) : base(Color.white, enabled)
        {
        }

		public ToggledColor(Color value, bool enabled = false) : base(value, enabled)
        {
        }
    }
}
