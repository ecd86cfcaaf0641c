using UnityEngine;

/// <summary>
/// Ballistic arcs, such as a thrown grenade's path.
/// </summary>
public static class Arc
{
	/// <summary>
	/// The points of a parabola from start to end that rises height above the straight line
	/// between them at its middle; segments is the number of points.
	/// </summary>
	public static Vector3[] CalculateArc(Vector3 start, Vector3 end, float height, int segments)
	{
		if (segments < 2)
		{
			return new Vector3[] { start, end };
		}

		Vector3[] points = new Vector3[segments];
		for (int i = 0; i < segments; i++)
		{
			float t = i / (float)(segments - 1);
			points[i] = Vector3.Lerp(start, end, t) + Vector3.up * (4f * height * t * (1f - t));
		}
		return points;
	}
}
