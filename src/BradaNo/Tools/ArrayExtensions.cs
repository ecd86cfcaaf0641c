using System;

namespace BradaNo.Tools
{
	public static class ArrayExtensions
	{
		/// <summary>
		/// Whether the array holds the item, compared with the item type's equality. A null array
		/// holds nothing.
		/// </summary>
		public static bool Contains<T>(this T[] array, T item)
		{
			return array != null && Array.IndexOf(array, item) >= 0;
		}

		/// <summary>
		/// The last element; the array must not be empty.
		/// </summary>
		public static T Last<T>(this T[] array)
		{
			return array[array.Length - 1];
		}

		/// <summary>
		/// An element picked at random with UnityEngine.Random; the array must not be empty.
		/// </summary>
		public static T Random<T>(this T[] array)
		{
			return array[UnityEngine.Random.Range(0, array.Length)];
		}
	}
}
