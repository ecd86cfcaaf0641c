/*
 * Handles a collectible on the track. In the editor it can snap itself to a road node and copy
 * that node's world pose. At runtime it reacts when a collider carrying TAGBike enters its
 * trigger: it resolves the bike's player, asks the overridable eligibility check, plays sound and
 * VFX, then calls GiveResourceToPlayer. Derived pickups override those two hooks and call the base
 * GiveResourceToPlayer last, which hides root and the collider for four seconds.
 */
using UnityEngine;
using System.Collections;
using SGF;

public class PickupBase : MonoBehaviour
{
    [HeaderAttribute("Road Placement")]
    [TooltipAttribute("When this is checked, road placement will update the transform position")]
    [SerializeField]
    protected bool useRoadPlacement;
    [TooltipAttribute("Use this to place an object on the road")]
    [SerializeField]
    protected RoadPlacement roadPlacement;
    [SerializeField]
    protected AudioSource pickupSound;
    [SerializeField]
    protected GameObject pickupVFX;
    [SerializeField]
    protected GameObject root;
    /// <summary>
    /// Added to the road pose so the pickup sits two units above the road point rather than on it.
    /// </summary>
    Vector3 RoadPlacementOffset = new Vector3(0, 2, 0);

    /// <summary>
    /// Editor menu action. It picks the assigned road, or the scene's main road if none is set, and
    /// searches its whole node range for the node closest to this transform. It stores that index
    /// and fills in the road reference and guid only when none was assigned, then reapplies the
    /// placement through OnValidate.
    /// </summary>
    [ContextMenu("Snap To Nearest Road Node")]
    protected virtual void SnapToNearestRoadNode()
    {
        useRoadPlacement = true;

        RoadData roadData = roadPlacement.targetRoad ?? Manager<SceneManager>.Instance.mainRoad;
        RoadNode[] roadNodes = roadData.nodes;
        int nodeIndex = RRUtility.FindClosestRoadNode(transform.position, roadNodes, 0, roadNodes.Length - 1);
        roadPlacement.nodeIndex = nodeIndex;

        if (roadPlacement.targetRoad == null)
        {
            roadPlacement.targetRoad = roadData;
            roadPlacement.roadGUID = roadData.guid;
        }

        OnValidate();
    }
	
	/// <summary>
	/// While useRoadPlacement is set, any hand-set position and rotation are overwritten by the
	/// road pose each time serialized values change.
	/// </summary>
	void OnValidate()
	{
		if (useRoadPlacement)
		{
            roadPlacement.hideLanes = false;
            // try to restrict to local mission
            Mission[] missionComps = GetComponentsInParent<Mission>(true);
            if (missionComps != null)
            {
                // Only a single enclosing Mission becomes the restriction; with zero or several,
                // restrictToMission keeps its previous value.
                if (missionComps.Length == 1)
                {
                    roadPlacement.restrictToMission = missionComps[0];
                }
            }

			// Must run first, since the next two lines read worldPlacement.
			roadPlacement.UpdateWorldPlacement(this);
			transform.position = roadPlacement.worldPlacement.position + RoadPlacementOffset;
			transform.rotation = roadPlacement.worldPlacement.rotation;
		}
	}
	
	public virtual void OnDrawGizmosSelected()
	{

	}
	
	/// <summary>
	/// Only colliders with a TAGBike count. The Bike and its player are then looked up on the same
	/// object, and a missing Bike or player ends the pickup with no feedback or reward.
	/// </summary>
	void OnTriggerEnter(Collider collider)
    {
        if (collider.GetComponent<TAGBike>() == null)
        {
            return;
        }

        Bike playerBike = collider.transform.GetComponent<Bike>();
        if (playerBike != null)
        {
            RRPlayer player = playerBike.AssociatedActor.AssociatedPlayer;

            if (player != null)
            {
                if (!CheckIfPlayerIsEligibleForResource(player))
                    return;

                if (pickupSound != null && SavedDataManager.Settings.sfxON)
                {
                    pickupSound.Play();
                }
                else
                {
                    Debuger.LogWarning(string.Format("Pickup sound not assigned.\nPickup: '{0}'", name));
                }

                if(pickupVFX != null)
                {
                    player.actor.SpawnProvidedPickupParticleEffect(pickupVFX);
                }
                else
                {
                    Debuger.LogWarning(string.Format("Pickup VFX not assigned.\nPickup: '{0}'", name));
                }

                // Comes after the feedback, and subclasses call the base version last, which
                // starts the respawn cooldown.
                GiveResourceToPlayer(player);
            }


        }
    }

    /// <summary>
    /// The default lets every player collect; returning false aborts before any sound, VFX or
    /// reward.
    /// </summary>
    protected virtual bool CheckIfPlayerIsEligibleForResource(RRPlayer player)
    {
        return true;
    }

    protected virtual void GiveResourceToPlayer(RRPlayer player)
    {
        StartCoroutine(EnableDisableCoroutine());
    }

    public RoadPlacement RoadPlacement
    {
        get { return roadPlacement; }
    }

    public AudioSource PickupSoundSource
    {
        get { return pickupSound; }
    }

    public bool UsePlacement
    {
        get { return useRoadPlacement; }
    }

    /// <summary>
    /// Hides root and turns off the collider so the trigger cannot fire again, then after four
    /// seconds of scaled game time restores both in reverse order.
    /// </summary>
    protected IEnumerator EnableDisableCoroutine()
    {
        root.SetActive(false); //set all child objects to  inactive
        GetComponent<Collider>().enabled = false;

        float timeToWait = 4f;
        yield return new WaitForSeconds(timeToWait);

        GetComponent<Collider>().enabled = true;
        root.SetActive(true);
    }
}
