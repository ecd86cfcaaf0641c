using System;
namespace RUL
{
	/// <summary>
	/// Class used for weighted-odds (and random values) selection.
	/// </summary>
	/// <typeparam name="T">Type of the object to randomly select.</typeparam>
	public class RandObject<T>
	{
		/// <summary>
		/// Pairs a value with a weight for weighted random selection.
		/// </summary>
		public T Element;
		private float _probability;
		
		public RandObject(T element, float prob)
		{
			Element = element;
			Probability = prob;
		}
		
		public float Probability
		{
			get
			{
				return _probability;
			}
			set
			{
				// The weight is clamped to the range 0 to 1, so a value of 2 is stored as 1.
				_probability = MathHelper.Clamp(value, 0.0f, 1.0f);
			}
		}
	}
}
