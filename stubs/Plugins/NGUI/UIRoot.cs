// Stand-in for NGUI: UIRoot, the top of a UI hierarchy (fixed UI height) and the broadcast to every object.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>Height of the screen in UI units.</summary>
	public int manualHeight = 720;

	/// <summary>The UI height in use; this stand-in always scales to the fixed manual height.</summary>
	public int activeHeight
	{
		get { return manualHeight; }
	}

	/// <summary>Sends the message to every active GameObject; objects without a receiver are skipped.</summary>
	public static void Broadcast(string funcName)
	{
		GameObject[] objects = Object.FindObjectsOfType<GameObject>();
		for (int i = 0; i < objects.Length; ++i)
		{
			if (objects[i] != null)
			{
				objects[i].SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
