// Stand-in for NGUI: UICamera, the UI event camera (the clip-visibility test the game calls).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>True when no panel above the object clips the world point away.</summary>
	public static bool IsVisible(Vector3 worldPoint, GameObject go)
	{
		if (go == null)
		{
			return false;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel != null && !panel.Contains(worldPoint))
			{
				return false;
			}
		}
		return true;
	}
}
