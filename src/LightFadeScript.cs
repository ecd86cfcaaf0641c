using UnityEngine;

/// <summary>
/// Our component will automatically fade the intensity of its light over time.
/// </summary>
public class LightFadeScript : MonoBehaviour
{
    bool lightFound;
    Light myLight;
    /// <summary>
    /// -9999 marks that no intensity has been captured yet; ResetLightToInitIntensity captures it
    /// lazily if Awake found no light.
    /// </summary>
    float initLightIntensity = -9999;

    /// <summary>
    /// How quickly our light fades out. Multiplied by Time.deltaTime.
    /// </summary>
    ///
    [Tooltip( "How quickly our light fades out. Multiplied by Time.deltaTime." )]
    public float IntensityDecreasePerSec = 1;

    /// <summary>
    /// Cache our light
    /// </summary>
    void Awake()
    {
        myLight = GetComponent<Light>();
        if( myLight != null )
        {
            initLightIntensity = myLight.intensity;
            lightFound = true;
        }
    }

    /// <summary>
    /// Public method to set the light's intensity back to the initial value it was at when it
    /// was created. This is useful for when our game object is object spawned, and thus needs to
    /// be re-enabled.
    /// </summary>
    ///
    public void ResetLightToInitIntensity()
    {
        if( myLight != null )
        {
            enabled = true;
            myLight.enabled = true;

            if( initLightIntensity == -9999 )
            {
                initLightIntensity = myLight.intensity;
            }

            myLight.intensity = initLightIntensity;
        }
    }

    /// <summary>
    /// Slowly fade out our fire and lightning flash
    /// </summary>
    void Update()
    {
        // Without a light at Awake, the fade never runs, even if ResetLightToInitIntensity later
        // finds one.
        if( !lightFound ) { return; }
        DecreaseLightIntensity();
    }

    /// <summary>
    /// Lower the light's intensity by a certain value over time
    /// </summary>
    void DecreaseLightIntensity()
    {
        myLight.intensity -= IntensityDecreasePerSec * Time.deltaTime;

        // When intensity reaches zero, both the light and this component are disabled, so a pooled
        // object must call ResetLightToInitIntensity to fade again.
        if( myLight.intensity <= 0 )
        {
            myLight.enabled = false;
            enabled = false;
        }
    }
}
