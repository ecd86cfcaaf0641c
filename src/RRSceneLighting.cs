/*
 * Runs in the editor as well as in play: outside play mode it registers with RRCameraManager on
 * Awake and unregisters on destroy, and in both modes it caches the child light's cookie and size.
 * SetLightingState turns the whole object on or off, then calls RefreshLightCookie, which returns
 * at once outside play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RRSceneLighting : MonoBehaviour 
{
	public Light childLight;
    Texture cookie;
    float cookieSize;

    void Awake()
    {
        if( !Application.isPlaying )
        {
            if( Manager<RRCameraManager>.Instance != null )
            {
                RRCameraManager.RegisterLighting( this );
            }
            else
            {
                SGF.Debuger.LogError( "There is no RRCameraManager in this scene. This is required for cameras and lighting to work properly." );
            }
        }

        Debug.Log( "todo scene light" );
        if( childLight )
        {
            cookie = childLight.cookie;
            cookieSize = childLight.cookieSize;
        }
    }

    void OnDestroy()
    {
        if( !Application.isPlaying )
        {
            if( Manager<RRCameraManager>.Instance != null )
            {
                RRCameraManager.UnregisterLighting( this );
            }
        }
    }

    public void SetLightingState(bool isActive)
    {
        gameObject.SetActive(isActive);

        RefreshLightCookie();
    }

    public void RefreshLightCookie()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (childLight != null && cookie != null)
        {
            Debug.Log( "todo scene light quality settings" );
        }
    }
}
