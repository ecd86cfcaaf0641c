using System;
namespace RUL
{
	/// <summary>
	/// Math functions and utilities.
	/// </summary>
	internal static class MathHelper
	{
		/// <summary>
		/// This is the tolerance used by FloatsEqual, so 1.000001 and 1 compare as equal.
		/// </summary>
		private const float EPSILON = 1e-5f;
		
		/// <summary>
		/// Clamps between min and max, inclusive.
		/// </summary>
		internal static int Clamp(int value, int lowerBound, int upperBound)
		{
			// Equal bounds return that bound. Reversed bounds throw an ArgumentException rather
			// than being swapped.
			if (lowerBound < upperBound)
			{
				if (value < lowerBound)
				{
					return lowerBound;
				}
				
				if (value > upperBound)
				{
					return upperBound;
				}
				
				return value;
			}
			else if (lowerBound == upperBound)
			{
				return lowerBound;
			}
			
			throw new ArgumentException("Lower bound must be less than upper bound");
		}
		
		/// <summary>
		/// Clamps between min and max, inclusive.
		/// </summary>
		internal static long Clamp(long value, long lowerBound, long upperBound)
		{
			if (lowerBound < upperBound)
			{
				if (value < lowerBound)
				{
					return lowerBound;
				}
				
				if (value > upperBound)
				{
					return upperBound;
				}
				
				return value;
			}
			else if (lowerBound == upperBound)
			{
				return lowerBound;
			}
			
			throw new ArgumentException("Lower bound must be less than upper bound");
		}
		
		/// <summary>
		/// Clamps between min and max, inclusive.
		/// </summary>
		internal static float Clamp(float value, float lowerBound, float upperBound)
		{
			// A NaN value fails both comparisons and is returned unchanged.
			if (lowerBound < upperBound)
			{
				if (value < lowerBound)
				{
					return lowerBound;
				}
				
				if (value > upperBound)
				{
					return upperBound;
				}
				
				return value;
			}
			else if (lowerBound == upperBound)
			{
				return lowerBound;
			}
			
			throw new ArgumentException("Lower bound must be less than upper bound");
		}
		
		/// <summary>
		/// Equality check that allows an epsilon to account for a small margin of error.
		/// </summary>
		internal static bool FloatsEqual(float a, float b)
		{
			return Math.Abs(a - b) < EPSILON;
		}
	}
}
