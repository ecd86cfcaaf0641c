/*
 * Fires a summoner when something enters this trigger, optionally only for a player's bike. In the
 * editor it can also pin the zone's transform to a road placement. OnValidate copies the
 * placement's world position and rotation to the transform. SnapToNearestRoadNode picks the
 * closest main-road node and reruns OnValidate so the zone moves there.
 */
using SGF;
using UnityEngine;

/// <summary>
/// A trigger zone that activates an RRSummonerBase, which in turn spawns entities at the specified placements.
/// </summary>
public class RRSummonerTriggerZone : TriggerZone
{
	[Tooltip ("When this is checked, road placement will update the transform position")]
	public bool useRoadPlacement = false;

	[Tooltip ("Use this to place an object on the road")]
	public RoadPlacement roadPlacement;

	[Tooltip ("The summoner that this triggerzone will trigger.")]
	[SerializeField]
	private RRSummonerBase summoner;
	[Tooltip ("If this is true then only a player will be able to trigger the associated summoner")]
	[SerializeField]
	private bool playerTriggersOnly = true;

	protected override Color GizmoColor { get { return new Color (0.1f, 0.7f, 0.27f, 0.3f); } }

	void OnTriggerEnter (Collider other)
	{
		if (summoner == null) {
			Debuger.LogWarning (this, "RRSummonerTriggerZone isn't associated with an object spawnwer.");
			return;
		}

		if (playerTriggersOnly) {
			// In player-only mode, only colliders that carry a TAGBike are considered. The actor
			// elements are looked for on the collider first and then on its parent.
			if (other.GetComponent<TAGBike> () != null) {
				var actor = other.GetComponent<ActorUnchangingElements> ();
                if (actor == null)
                {
                    actor = other.transform.parent.GetComponent<ActorUnchangingElements>();
                }

				if (actor.actor.IsPlayer) {
					summoner.RRActuateSummoner ();
				}
			}
		} else {
			summoner.RRActuateSummoner ();
		}
	}

	public virtual void OnValidate ()
	{
		if (useRoadPlacement) {
			Mission[] missions = GetComponentsInParent<Mission> (true);
			// The mission restriction is set only when exactly one Mission is found among the
			// parents, inactive ones included; otherwise a warning is logged and the placement is
			// still updated.
			if (missions != null && missions.Length == 1) {
				roadPlacement.restrictToMission = missions [0];
			} else {
				Debug.LogWarning ("Could not find parent RRMission.");
			}
			roadPlacement.UpdateWorldPlacement (this);
			transform.position = roadPlacement.worldPlacement.position;
			transform.rotation = roadPlacement.worldPlacement.rotation;
		}
	}

	protected override void OnDrawGizmos ()
	{
		if (summoner == null) {
			return;
		}

		Gizmos.color = new Color (0.057f, 0.67f, 0.01f, 0.3f);
		// Draws a line from the zone to each Participant under the summoner, then lets the base
		// class draw the zone's cube.
		Participant[] participants = summoner.GetComponentsInChildren<Participant> ();
		for (int i = 0; i < participants.Length; i++) {
			Gizmos.DrawLine (transform.position, participants [i].transform.position);
		}

		base.OnDrawGizmos ();
	}

	public void SnapToNearestRoadNode ()
	{
		useRoadPlacement = true;
		RoadNode[] nodes = Manager<SceneManager>.Instance.mainRoad.nodes;
		// Searches every node of the main road, from index 0 through the last.
		int nodeIndex = RRUtility.FindClosestRoadNode (transform.position, nodes, 0, nodes.Length - 1);

		roadPlacement.nodeIndex = nodeIndex;
		OnValidate ();
	}
}
