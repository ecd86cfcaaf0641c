using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace BradaNo.Tools
{
    public static class ReadOnlyCollectionExtensions
    {
		
		/// <summary>
		/// Returns the first match, or -1 if nothing matches.
		/// </summary>
		public static int FindIndex<T>(this ReadOnlyCollection<T> collection, System.Func<T, bool> predicate)
		{
			for (var i = 0; i < collection.Count; i++)
			{
				if (predicate(collection[i]))
				{
					return i;
				}
			}
			return -1;
		}

		public static T Random<T>(this ReadOnlyCollection<T> collection)
		{
			if (collection == null || collection.Count == 0)
			{
				return default(T);
			}

			int randomIndex = UnityEngine.Random.Range(0, collection.Count);
			return collection[randomIndex];
		}
		
		/// <summary>
		/// Returns a random subset of a given collection without replacement.
		/// If count == collection count, everything in the original collection will be returned but a new list will be created.
		/// </summary>
		/// <returns>A new list with the collection subset.</returns>
		/// <param name="collection">Collection to draw the subset from</param>
		/// <param name="count">The number of items that need to be sampled without replacement. Must be less than or equal to collection.Count</param>
		/// <remarks>Adapted Solution from http://stackoverflow.com/a/48088/1239955 </remarks>
		public static List<T> RandomSubset<T>(this ReadOnlyCollection<T> collection, int count)
		{
			if (collection.Count < count)
			{
				throw new ArgumentOutOfRangeException("count > collection.Count");
			}
			List<T> items = new List<T>(count);
			// Same selection sampling as the List version. When count equals Count, every item is
			// chosen in order.
			for (int n = 0, selected = 0; n < collection.Count && selected < count; n++)
			{
				int input = (collection.Count - n);
				int output = (count - selected);

				if ((UnityEngine.Random.Range(0, input) % input) < output)
				{
					selected++;
					items.Add(collection[n]);
				}
			}
			return items;
		}

		public static T Last<T>(this ReadOnlyCollection<T> collection)
		{
			// Throws on an empty collection.
			return collection[collection.Count - 1]; 
		}
		    
    }
}
