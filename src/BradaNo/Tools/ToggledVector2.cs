/*
 * Toggled Vector2 that defaults to the zero vector with the toggle disabled.
 */
using UnityEngine;

namespace BradaNo.Tools
{
    [System.Serializable]
    public class ToggledVector2 : ToggledValue<Vector2>
    {
		public ToggledVector2(Vector2 value = new Vector2(), bool enabled = false) : base(value, enabled)
        {
        }
    }
}
