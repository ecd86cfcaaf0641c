using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Our damaged car part's script. Controls our car parts when they are in an active/"enabled" state
/// </summary>

public class DamagedCarPart : MonoBehaviour
{
    /// <summary>
    /// Seconds since this part was enabled. It resets on every enable, so a reused part gets a
    /// fresh 7 s before it is hidden.
    /// </summary>
    private float timeUntilDisable = 0;

    void OnEnable()
    {
        timeUntilDisable = 0;
    }

    void Update()
    {
        timeUntilDisable += Time.deltaTime;
        // After 7 s the part removes itself from the active list and is hidden, which frees a slot
        // under the physics part cap.
        if(timeUntilDisable > 7f)
        {
            DisableThisDamageMesh();
            gameObject.SetActive(false);
        }
    }

    public void DisableThisDamageMesh()
    {
        timeUntilDisable = 0;
        Manager<RRTrafficManager>.Instance.activeCarMeshList.Remove(gameObject);
    }
}
