using UnityEngine;
/// <summary>
/// Trigger zone for cars closely passing the player.
/// </summary>
public class ClosePassCarBoostZone : MonoBehaviour
{
    /// <summary>
    /// Nothing happens when a collider leaves the trigger.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
    }
}
