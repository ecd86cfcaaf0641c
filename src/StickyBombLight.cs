using UnityEngine;
using System.Collections;

/// <summary>
/// Blinks the C4's light and beeps once per cycle until the coroutine is stopped.
/// </summary>
public class StickyBombLight : MonoBehaviour {
    /// The blinking red light on the C4
    [Tooltip("The blinking red light on the C4")]
    public Light blinkingLight;

    /// How much time passes between when the light turns on
    [Tooltip("How much time passes between when the light turns on")]
    public float DurationBetweenBlinks = 0.5f;

    /// How long the light should stay on when it's blinking
    [Tooltip("How long the light should stay on when it's blinking")]
    public float BlinkDuration = 0.5f;

    /// whenever the light turns on, this beep will play
    [Tooltip("whenever the light turns on, this beep will play")]
    public AudioSource BeepingSound;

    // Use this for initialization
    void Start () {
        blinkingLight.enabled = false;
	}
	
    /// <summary>
    /// Never ends on its own. One cycle takes BlinkDuration plus DurationBetweenBlinks, 1 second
    /// with the defaults.
    /// </summary>
    public IEnumerator MakeLightBlink()
    {
        while (true)
        {
           
            if (blinkingLight != null)
            {
                blinkingLight.enabled = true;
            }
            // The beep plays even if the light is missing.
            BeepingSound.RRPlay(true);
            yield return new WaitForSeconds(BlinkDuration);
            if (blinkingLight != null)
            {
                blinkingLight.enabled = false;
            }
            yield return new WaitForSeconds(DurationBetweenBlinks);
        }
    }
}
