/*
 * Static helpers for game code: vector angles, nearest road node search, race time formatting,
 * camera visibility tests, sign changes, free audio source selection and a coroutine wait that
 * ignores time scale. The camera tests report true for points they treat as not visible and false
 * only for points close enough to a camera and in front of it. The time formatter reuses one
 * shared StringBuilder across calls.
 */
using System.Collections;
using System.Text;
using SGF;
using UnityEngine;


//
// The static utility functions class
//
public static class RRUtility
{
	/// <summary>
	/// Atan2 of the normal's projection of the cross product against the dot product gives a signed
	/// angle from -180 to 180 degrees; forward to right around up gives 90, and right to forward
	/// gives -90.
	/// </summary>
	public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
	{
		return Mathf.Atan2(
			Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
	}

    /// <summary>
    /// Searches startIndex through endIndex inclusive by squared distance; ties keep the earlier
    /// index, and an empty range (start past end) returns -1.
    /// </summary>
    public static int FindClosestRoadNode(Vector3 position, RoadNode[] roadNodes, int startIndex, int endIndex)
    {
        int closestIndex = -1;
        float closestDistSqr = float.MaxValue;

        for(int i = startIndex; i <= endIndex; ++i)
        {
            float distSqr = (roadNodes[i].position - position).sqrMagnitude;

            if (distSqr < closestDistSqr)
            {
                closestIndex = i;
                closestDistSqr = distSqr;
            }
        }

        return closestIndex;
    }

    static StringBuilder strBuilder = new StringBuilder(100);

    /// <summary>
    /// Example: 75.456 seconds gives 1 minute, 15 seconds and 45 hundredths, formatted "01:15.45";
    /// d2 pads to at least two digits but doesn't cap, so 6000 seconds gives "100:00.00".
    /// </summary>
    public static string SecondsToGUIString_Hundreths(float timeInSeconds)
    {
        int minutes = Mathf.FloorToInt(timeInSeconds / 60f);
        int seconds = Mathf.FloorToInt(timeInSeconds % 60f);
        int fractions = Mathf.FloorToInt((timeInSeconds * 100) % 100);

        // Setting Length to 0 clears the shared builder so text from the previous call is dropped.
        strBuilder.Length = 0;
        strBuilder.Append(minutes.ToString("d2"));
        strBuilder.Append(":");
        strBuilder.Append(seconds.ToString("d2"));
        strBuilder.Append(".");
        strBuilder.Append(fractions.ToString("d2"));

        return strBuilder.ToString();
    }

    /// <summary>
    /// With no current game mode the point counts as not on camera. The distance test compares
    /// squared values against 2000 squared, 4,000,000, and a positive local z means the point lies
    /// in front of the camera.
    /// </summary>
    public static bool IsPointNotOnCamera_Simple(this Vector3 pointToCheck)
    {
        Debug.Log("todo quality manager");
        float minDistanceFromCameraToCheck = 2000f;
        if (GameMode.Current == null)
        {
            return true;
        }
        RRPlayer player = GameMode.Current.Player;
        if (player.rrCamera != null)
        {
            // Squared distance from the camera to the point.
            float distance = Mathf.Abs((player.rrCamera.transform.position - pointToCheck).sqrMagnitude);
            // The point is on camera when it is close enough and in front of the camera.
            if (distance < Mathf.Pow(minDistanceFromCameraToCheck, 2))

            {
                if (player.rrCamera.transform.InverseTransformPoint(pointToCheck).z > 0)

                {
                    return false;
                }
            }
        }

        return true;
    }

    public static bool IsPointNotOnCamera_Simple(Vector3 pointToCheck, Transform cameraTransformToCheck)
    {
        // The range comes from the far clip plane of a Camera on the given transform, so that
        // transform must carry a Camera component.
        float minDistanceFromCameraToCheck = cameraTransformToCheck.GetComponent<Camera>().farClipPlane;

        // The point is on camera when it is within the far clip plane and in front of the camera.
        if ((cameraTransformToCheck.position - pointToCheck).sqrMagnitude < Mathf.Pow(minDistanceFromCameraToCheck, 2))

        {
            if (cameraTransformToCheck.InverseTransformPoint(pointToCheck).z > 0)

            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same test as the extension overload but with the caller's distance and no check for a
    /// missing game mode.
    /// </summary>
    public static bool IsPointNotOnCamera_Simple(Vector3 pointToCheck, float maxDistanceFromCameraToCheck)
    {
        Debuger.Log("todo quality manager");
        float minDistanceFromCameraToCheck = maxDistanceFromCameraToCheck;
        RRPlayer player = GameMode.Current.Player;
        if (player.rrCamera != null)
        {
            // Squared distance from the camera to the point.
            float distance = Mathf.Abs((player.rrCamera.transform.position - pointToCheck).sqrMagnitude);
            // The point is on camera when it is close enough and in front of the camera.
            if (distance < Mathf.Pow(minDistanceFromCameraToCheck, 2))

            {
                if (player.rrCamera.transform.InverseTransformPoint(pointToCheck).z > 0)

                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Zero is left unchanged by both sign helpers.
    /// </summary>
    public static void MakePositive(ref float valueToMakePositive)
    {
        if (valueToMakePositive < 0)
        {
            valueToMakePositive *= -1;
        }
    }

    public static void MakeNegative(ref float valueToMakeNegative)
    {
        if (valueToMakeNegative > 0)
        {
            valueToMakeNegative *= -1;
        }
    }

    public static AudioSource ChooseRandomAudioSource(AudioSource[] audioSources)
    {
        if (audioSources == null || audioSources.Length == 0)
        {
            return null;
        }

        // Scanning starts at a random index and wraps around, so with four sources and a start of
        // 2 the order is 2, 3, 0, 1; the first source not playing is returned, or null if all are
        // busy.
        int randomIndex = UnityEngine.Random.Range(0, audioSources.Length);

        for (int i = 0; i < audioSources.Length; ++i)
        {
            int checkIndex = (randomIndex + i) % audioSources.Length;

            if (!audioSources[checkIndex].isPlaying)
            {
                return audioSources[checkIndex];
            }
        }

        return null;
    }


    // returns true if value1 is within howCloseToegetherTheyShouldBe of value2
    public static bool ValuesCloseTogether(float value1, float value2, float howCloseToegetherTheyShouldBe)
    {
        // The bound is inclusive, so values exactly that far apart still count as close.
        return Mathf.Abs(value1 - value2) <= howCloseToegetherTheyShouldBe;
    }

    /// <summary>
    /// Counts right shifts until the value drops to zero or below: 12 (binary 1100) shifts to 6, 3
    /// and 1, giving 3. Zero, one and negative values all return 0.
    /// </summary>
    public static int GetHighestSetBit(int value)
    {
        int bitLocation = 0;
        while ((value >>= 1) > 0)
        {
            bitLocation++;
        }

        return bitLocation;
    }

    // Works during pauses, whereas WaitForSeconds is affected by the time scale.
    public static IEnumerator WaitForRealSeconds(float time)
    {
        // realtimeSinceStartup keeps advancing while time scale is zero, so the wait still ends
        // during a pause; a time of zero or less ends without yielding.
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}
