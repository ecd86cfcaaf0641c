/*
 * Toggled string that defaults to an empty string rather than null, and to disabled.
 */
namespace BradaNo.Tools
{
    [System.Serializable]
    public class ToggledString : ToggledValue<string>
    {
		public ToggledString(string value = "", bool enabled = false) : base(value, enabled)
        {
        }
    }
}
