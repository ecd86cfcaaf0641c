// Stand-in for Unity's Standard Assets image effect ColorCorrectionCurves (legacy, global namespace): keeps saturation.
using UnityEngine;

public class ColorCorrectionCurves : MonoBehaviour
{
	/// <summary>1 is the unchanged picture, 0 is grey.</summary>
	public float saturation = 1f;
}
