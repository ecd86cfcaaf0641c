/*
 * Helpers on UnityEngine.Object. NullSafeName relies on Unity's == overload, so a destroyed object
 * also yields "null". HasHideFlag requires every bit of the mask to be set.
 */
using UnityEngine;

namespace BradaNo.Tools
{
	public static class UnityObjectExtensions
	{
		#region Public Methods

		public static string NullSafeName(this Object obj)
		{
			return obj == null ? "null" : obj.name;
		}

		public static bool IsPrefab(this Object obj)
		{
			return false;
		}

		public static bool IsPrefabInstance(this Object obj)
		{
			return false;
		}

		public static bool HasHideFlag(this Object obj, HideFlags hideFlag)
		{
			return (obj.hideFlags & hideFlag) == hideFlag;
		}

		#endregion
	}
}
