/*
 * While the left mouse button is pressed, plays a start sound and queues a loop sound to follow
 * it; on release, stops the start sound and fades the loop out.
 */
using UnityEngine;
using System.Collections;

public class SprinklerAudio : MonoBehaviour 
{
	public float fadeSpeed;
	public AudioSource audioStart;
	public AudioSource audioLoop;
	
	void Update ()
	{
		if ( Input.GetMouseButtonDown(0) )
		{
			audioStart.Play();
			// Stopping the fade and setting the volume back to 1 lets a new press cut off a fade
			// still running from the last release.
			StopCoroutine("FadeOut");
			audioLoop.volume = 1;
			// Delaying by the start clip's length makes the loop begin just as the start sound
			// ends.
			audioLoop.PlayDelayed(audioStart.clip.length);
		}
		if ( Input.GetMouseButtonUp(0) )
		{
			audioStart.Stop();
			StartCoroutine("FadeOut");
		}
	}
	
	IEnumerator FadeOut()
	{
		// The volume drops by fadeSpeed per second and is clamped at 0, which ends the loop.
		while ( audioLoop.volume > 0 )
		{
			audioLoop.volume -= fadeSpeed * Time.deltaTime;
			yield return null;
		}
	}
}
