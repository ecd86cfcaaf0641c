namespace BradaNo.Tools
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Returns the string representation of this object.
        /// If the object is null, instead of returning an empty string, "null" will be returned.
        /// </summary>
        public static string NullSafeToString(this object @object)
        {
            return
                @object != null ?
                    @object.ToString() :
                    "null";
        }
    }
}
