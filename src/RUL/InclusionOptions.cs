/*
 * Which ends of a range count as included: both, only the lower, only the upper, or neither.
 */
namespace RUL
{
	public enum InclusionOptions
	{ 
		Both,
		Lower,
		Upper,
		None
	}
}
