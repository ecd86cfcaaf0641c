/*
 * Sends a player's bike back to the track after a delay when it enters this zone, unless the
 * player has already asked through the HUD to be put back.
 */
using System.Collections;
using UnityEngine;

public class TooFarFromTrackZone : TriggerZone
{
	[SerializeField]
	private float timeToWaitBeforeRespawnOnTrack = 3.0f;
	public bool trigged = false;
	public Vector3 entryLocation;

	protected override Color GizmoColor { get { return new Color (0.1f, 1.0f, 1.0f, 0.3f); } }

	void OnTriggerEnter (Collider other)
	{
		var actor = other.GetComponent<ActorUnchangingElements> ();
		if (actor != null && actor.actor != null && actor.actor.IsPlayer) {
			var player = actor.actor.AssociatedPlayer;
            // Players that are not actuated are ignored, so no message or respawn starts for them.
            if (!player.IsActuated)
                return;

			trigged = true;
			player.rrHUD.DisplayTooFarFromTrackMessage ();
			// Stored on the zone, not per player, so a second entry before the wait ends changes
			// where the earlier coroutine respawns the bike.
			entryLocation = GetComponent<Collider> ().ClosestPointOnBounds (other.transform.position);
			StartCoroutine (ReturnToTrack (player));
		}
	}

	private IEnumerator ReturnToTrack (RRPlayer player)
	{
        if (player != null && player.actor != null)
        {
			yield return new WaitForSeconds (timeToWaitBeforeRespawnOnTrack);
			// If the HUD button was clicked or the participant is no longer actuated, no respawn
			// happens and the shared click flag is cleared instead.
			if (player.actor.IsParticipantActuated && !RRHUD.PutMeBackOnTheTrackHasBeenClicked) {
				player.actor.RRBike.PutThisBikerBackOnTheTrack (false, entryLocation);
	        }
            else
            {
            RRHUD.PutMeBackOnTheTrackHasBeenClicked = false;
            }
    	}
	}
}
