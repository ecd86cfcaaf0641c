/*
 * Toggled boolean whose value and enabled flag both default to false.
 */
using UnityEngine;

namespace BradaNo.Tools
{
    [System.Serializable]
    public class ToggledBool : ToggledValue<bool>
    {
        public ToggledBool(bool value = false, bool enabled = false) : base(value, enabled)
        {
        }
    }
}
