/*
 * Mutes all audio on load, then copies fade into the global volume each frame.
 */
using UnityEngine;

public class FadeInAudio : MonoBehaviour {
	public float fade;
	
	void Awake()
	{
		AudioListener.volume = 0f;
	}
	
	void Update () 
	{
		AudioListener.volume = fade;
	}
}
