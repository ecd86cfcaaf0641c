// Stand-in for the A* Pathfinding Project's Pathfinding.AstarSplines: the Catmull-Rom spline.
using UnityEngine;

namespace Pathfinding
{
	public static class AstarSplines
	{
		/// <summary>
		/// The point at t (0..1) on the uniform Catmull-Rom curve between start and end, shaped by
		/// the points before and after them. t = 0 gives start, t = 1 gives end.
		/// </summary>
		public static Vector3 CatmullRom(Vector3 previous, Vector3 start, Vector3 end, Vector3 next, float t)
		{
			float t2 = t * t;
			float t3 = t2 * t;
			return 0.5f * (2f * start
				+ (end - previous) * t
				+ (2f * previous - 5f * start + 4f * end - next) * t2
				+ (3f * start - previous - 3f * end + next) * t3);
		}
	}
}
