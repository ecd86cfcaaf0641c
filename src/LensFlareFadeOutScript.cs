/*
 * Dims a LensFlare on the same object by FadeOutSpeed per second and turns the flare off once
 * brightness reaches zero. ResetLensFlareToInitBrightness restores the brightness read in Awake,
 * so a reused object can fade again.
 */
using UnityEngine;

/// <summary>
/// Our component will automatically fade the brightness of our lens flare over time.
/// </summary>
public class LensFlareFadeOutScript : MonoBehaviour 
{
    [Tooltip( "How much the brightness decreases every second" )]
    public float FadeOutSpeed = 1;
    LensFlare myLensFlare;
    float initBrightness;
	
    void Awake()
    {
        myLensFlare = GetComponent<LensFlare>();
        initBrightness = myLensFlare.brightness;
    }

    public void ResetLensFlareToInitBrightness()
    {
        // Covers a reset that arrives before Awake has cached the flare.
        if( myLensFlare == null )
        {
            myLensFlare = GetComponent<LensFlare>();
            initBrightness = myLensFlare.brightness;
        }

        myLensFlare.enabled = true;
        myLensFlare.brightness = initBrightness;
    }

    void Update()
    {
        myLensFlare.brightness -= FadeOutSpeed * Time.deltaTime;

        if( myLensFlare.brightness <= 0 )
        {
            myLensFlare.enabled = false;
        }
    }
}
