using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace BradaNo.Tools
{
	public static class EnumExtensions
	{
		/// <summary>
		/// Returns an array of names for the supplied enum,
		/// similar to Enum.GetName but allowing other names
		/// to be supplied in an AlternateNamesAttribute attribute.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string[] GetNames(this Enum value)
		{
			// GetName returns null for values that match no declared member, such as flag
			// combinations. Those values fall back to ToString.
			Type type = value.GetType();
			string enumValue = Enum.GetName(type, value);

			if (!string.IsNullOrEmpty(enumValue))
			{
				FieldInfo fieldInfo = type.GetField(enumValue);

				if (fieldInfo != null)
				{
					AlternateNamesAttribute altNames =
						Attribute.GetCustomAttribute(fieldInfo, typeof(AlternateNamesAttribute)) as AlternateNamesAttribute;

					if (altNames != null)
						return altNames.names.Concat(new[] { value.ToString() }).ToArray();
				}
			}

			return new[] { value.ToString() };
		}

		/// <summary>
		/// Returns the Description value for the enum if it has one specified in a DescriptionAttribute.
		/// If none is given then call value.ToString()
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string GetDescription(this Enum value)
		{
			Type type = value.GetType();
			string enumValue = Enum.GetName(type, value);

			if (!string.IsNullOrEmpty(enumValue))
			{
				FieldInfo fieldInfo = type.GetField(enumValue);

				if (fieldInfo != null)
				{
					DescriptionAttribute attribute =
						Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) as DescriptionAttribute;

					// Falls back to ToString for values with no declared member or no
					// DescriptionAttribute.
					if (attribute != null)
						return attribute.Description;
				}
			}

			return value.ToString();
		}
	}
}
