// Stand-in for the A* Pathfinding Project's Pathfinding.Mathfx (with the game's road-centre helper).
using UnityEngine;

namespace Pathfinding
{
	public static class Mathfx
	{
		/// <summary>
		/// The point on the infinite line through lineStart and lineEnd closest to point. A line of
		/// zero length gives lineStart.
		/// </summary>
		public static Vector3 NearestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
		{
			Vector3 line = lineEnd - lineStart;
			float lengthSquared = line.sqrMagnitude;
			if (lengthSquared == 0f)
			{
				return lineStart;
			}
			float along = Vector3.Dot(point - lineStart, line) / lengthSquared;
			return lineStart + line * along;
		}

		/// <summary>
		/// The distance (never negative) from pos to the road's centre line through prev and next,
		/// and the unit direction from pos toward that line (zero when pos is on it).
		/// </summary>
		public static float getDistanceFromRoadCenter(Vector3 prev, Vector3 next, Vector3 pos, out Vector3 directionToRoadCenter)
		{
			Vector3 toCenter = NearestPoint(prev, next, pos) - pos;
			float distance = toCenter.magnitude;
			directionToRoadCenter = distance > 0f ? toCenter / distance : Vector3.zero;
			return distance;
		}
	}
}
