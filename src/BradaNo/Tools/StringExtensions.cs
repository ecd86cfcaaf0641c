namespace BradaNo.Tools
{
	public static class StringExtensions
	{
		/// <summary>
		/// string.Format with this string as the format: "{0} failed".FormatWith(name).
		/// </summary>
		public static string FormatWith(this string format, params object[] args)
		{
			return string.Format(format, args);
		}
	}
}
