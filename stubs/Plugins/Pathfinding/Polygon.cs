// Stand-in for the A* Pathfinding Project's Pathfinding.Polygon: segment intersection on the XZ plane.
using UnityEngine;

namespace Pathfinding
{
	public static class Polygon
	{
		/// <summary>
		/// True when segment start1-end1 crosses segment start2-end2, seen from above (y ignored).
		/// Parallel segments do not count as crossing.
		/// </summary>
		public static bool Intersects(Vector3 start1, Vector3 end1, Vector3 start2, Vector3 end2)
		{
			float d1x = end1.x - start1.x;
			float d1z = end1.z - start1.z;
			float d2x = end2.x - start2.x;
			float d2z = end2.z - start2.z;
			float denominator = d2z * d1x - d2x * d1z;
			if (denominator == 0f)
			{
				return false;
			}
			float offsetX = start1.x - start2.x;
			float offsetZ = start1.z - start2.z;
			float u = (d2x * offsetZ - d2z * offsetX) / denominator;
			float v = (d1x * offsetZ - d1z * offsetX) / denominator;
			return u >= 0f && u <= 1f && v >= 0f && v <= 1f;
		}
	}
}
