/*
 * Toggled integer whose optional constructor arguments give value 0 and disabled.
 */
using UnityEngine;

namespace BradaNo.Tools
{
    [System.Serializable]
    public class ToggledInt : ToggledValue<int>
    {
        public ToggledInt(int value = 0, bool enabled = false) : base(value, enabled)
        {
        }
    }
}
