/*
 * Component that only stores a Participant reference, set from the Inspector.
 */
using UnityEngine;

public class DEBUGHudEnemyIconActorReference : MonoBehaviour 
{

	#region Instance Fields

	public Participant associatedRRParticipant;

	#endregion
}
