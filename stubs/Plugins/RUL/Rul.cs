// Stand-in for RUL (Random Utility Library): the static Rul facade missing from src/RUL, over UnityEngine.Random.
using System;

namespace RUL
{
	public static class Rul
	{
		/// <summary>One of the elements, each equally likely.</summary>
		public static T RandElement<T>(params T[] elements)
		{
			if (elements == null || elements.Length == 0)
			{
				throw new ArgumentException("RandElement needs at least one element", "elements");
			}
			return elements[UnityEngine.Random.Range(0, elements.Length)];
		}

		/// <summary>A float from 0 to 1.</summary>
		public static float RandFloat()
		{
			return UnityEngine.Random.value;
		}
	}
}
