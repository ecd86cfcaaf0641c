/*
 * Wraps an optional point light that starts switched off and is toggled by callers.
 */
using UnityEngine;


public class NitroFlameScript : MonoBehaviour {

	[SerializeField]
	Light attachedPointLight;

	void Awake()
	{
		SetLightEnabled(false);
	}

	public void  SetLightEnabled(bool isEnabled) {
		if(attachedPointLight!=null)
			attachedPointLight.enabled = isEnabled;
	}
}
