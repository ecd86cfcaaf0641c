using UnityEngine;

public static class RRExtensionMethods
{
	private const float MaxAudibleDistance = 100f;

	/// <summary>
	/// Wraps an audio source play command with preconditions
	/// Source may be null or destroyed during the course of the source delay, so that can be accounted for by this overloaded play method
	/// </summary>
	public static void RRPlay(this AudioSource source, bool sourceHasConstantVolume = true)
	{
		// Unity's overloaded == treats a destroyed source as null, so sources destroyed during a
		// delay are skipped too.
		if (source == null)
		{
			return;
		}

		// Sound is suppressed whenever no game mode is current.
		if (GameMode.Current == null)
		{
			return;
		}

		source.Play();
	}
}
