using System;
using System.Collections.Generic;
using UnityEngine;

namespace BradaNo.Tools
{
	public static class ListExtensions
	{
		/// <summary>
		/// Shuffles the list using a seeded Random - guaranteed to shuffle the same way every time for the same list and seed
		/// </summary>
		public static void ShuffleWithSeed<T>(this List<T> list, int seed)
		{
			// For an empty list endIndex is -1, so no swap happens.
			ShuffleRangeWithSeed(list, 0, list.Count - 1, seed);
		}

		/// <summary>
		/// Shuffles the list between the indices paseed in using a seeded Random - guaranteed to shuffle the same way every time for the same list and seed
		/// </summary>
		public static void ShuffleRangeWithSeed<T>(this List<T> list, int startIndex, int endIndex, int seed)
		{	
			// This sets Unity's global random state, so later UnityEngine.Random calls elsewhere
			// also follow this seed.
			UnityEngine.Random.seed = seed;
			// Fisher-Yates over [startIndex, endIndex] inclusive. The int overload of Range
			// excludes its maximum, so i+1 lets an element stay in place.
			for (int i = endIndex; i > startIndex; i --)
			{
				int index = UnityEngine.Random.Range(startIndex, i + 1);
				T value = list[index];
				list[index] = list[i];
				list[i] = value;
			}
		}

        /// <summary>
        /// Shuffles the list randomly
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            ShuffleRange(list, 0, list.Count - 1);
        }

        /// <summary>
        /// Shuffles the list between the indices paseed in randomly
        /// </summary>
        public static void ShuffleRange<T>(this List<T> list, int startIndex, int endIndex)
        {
            // Same inclusive range as the seeded version, but it uses the current global random
            // state.
            for (int i = endIndex; i > startIndex; i--)
            {
                int index = UnityEngine.Random.Range(startIndex, i + 1);
                T value = list[index];
                list[index] = list[i];
                list[i] = value;
            }
        }

		public static T Random<T>(this List<T> collection)
		{
			if (collection == null || collection.Count == 0)
			{
				return default(T);
			}
			// The int Range excludes its maximum, so the index always lies in 0..Count-1.
			int randomIndex = UnityEngine.Random.Range(0, collection.Count);
			return collection[randomIndex];
		}
		
		/// <summary>
		/// Returns a random subset of a given collection without replacement.
		/// </summary>
		/// <returns>A new list with the collection subset.</returns>
		/// <param name="collection">Collection to draw the subset from</param>
		/// <param name="count">The number of items that need to be sampled without replacement. Must be less than or equal to collection.Count</param>
		/// <remarks>Adapted Solution from http://stackoverflow.com/a/48088/1239955 </remarks>
		public static List<T> RandomSubset<T>(this List<T> collection, int count)
		{
			if (collection.Count < count)
			{
				throw new System.ArgumentOutOfRangeException("count > collection.Count");
			}
			List<T> items = new List<T>(count);
			// Selection sampling. Each item is taken with probability needed/remaining, which
			// keeps source order and yields exactly count items. Example: 5 items with count 2
			// takes the first with chance 2/5.
			for (int n = 0, selected = 0; n < collection.Count && selected < count; n++)
			{
				int input = (collection.Count - n);
				int output = (count - selected);
				
				// Range(0, input) is already below input, so the modulo leaves it unchanged.
				if ((UnityEngine.Random.Range(0, input) % input) < output)
				{
					selected++;
					items.Add(collection[n]);
				}
			}
			return items;
		}
	
		public static void Swap<T>(this List<T> collection, int firstIndex, int secondIndex)
		{
			T temp = collection[firstIndex];
			collection[firstIndex] = collection[secondIndex];
			collection[secondIndex] = temp;
		}

		public static T Last<T>(this List<T> collection)
		{
			// Throws on an empty list.
			return collection[collection.Count - 1]; 
		}

		public static int RemoveDuplicates<T>(this List<T> collection)
		{
			if (collection.Count < 2)
			{
				return 0;
			}

			int removedCount = 0;
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			// Count is re-read on every pass, so removals shrink the bounds. Scanning j downward
			// keeps indices valid after RemoveAt. The first occurrence is kept and order is
			// preserved. This is O(n^2).
			for (int i = 0; i < collection.Count - 1; i++)
			{
				for (int j = collection.Count - 1; j > i; j--)
				{
					if (comparer.Equals(collection[i], collection[j]))
					{
						collection.RemoveAt(j);
						removedCount++;
					}
				}
			}
			return removedCount;
		}
	}
}
