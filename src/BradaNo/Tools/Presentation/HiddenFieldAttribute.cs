using System;
using UnityEngine;

namespace BradaNo.Tools.Presentation
{
	/// <summary>
	/// Used to make a field hidden in the inspector.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class HiddenFieldAttribute : PropertyAttribute
	{
		/// <summary>
		/// Takes no arguments, because the attribute only marks a field.
		/// </summary>
		public HiddenFieldAttribute()
		{
		}
	}
}
