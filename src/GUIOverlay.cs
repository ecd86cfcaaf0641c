using UnityEngine;

/// <summary>
/// A screen overlay outside the popups; GUIManager turns every overlay off when the GUI mode changes.
/// </summary>
public class GUIOverlay : MonoBehaviour
{
	public void Disable()
	{
		gameObject.SetActive(false);
	}
}
