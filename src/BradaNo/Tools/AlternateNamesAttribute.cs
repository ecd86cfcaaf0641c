using System;

namespace BradaNo.Tools
{
	/// <summary>
	/// Other names an enum value goes by, besides its own; EnumExtensions.GetNames returns them
	/// first.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class AlternateNamesAttribute : Attribute
	{
		public readonly string[] names;

		public AlternateNamesAttribute(params string[] names)
		{
			this.names = names;
		}
	}
}
