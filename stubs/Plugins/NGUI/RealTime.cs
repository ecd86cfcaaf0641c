// Stand-in for NGUI: RealTime, time that ignores Time.timeScale.
using UnityEngine;

public static class RealTime
{
	/// <summary>Unscaled seconds since the last frame.</summary>
	public static float deltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
