using UnityEngine;

public class ActorAISettings : MonoBehaviour {
	
	/// <summary>
	/// Per-rider AI tuning read by BikeScriptAI through GetComponent on the actor, so it has to sit
	/// on the same GameObject as the Actor.
	/// </summary>
	public bool isBoss;							//will aim at head
	public bool StayInFrontNearestPlayer;		//If set to true, it will stay in front of nearest player
	public Participant StayNearThisTarget;
	public int NumberOfRoadNodeToStayNearTarget;	//If set to 3, will stay 3 nodes away from the StayNearThisTarget

	public bool StayInLane;						//keep 1 same road node ahead of StayNearThisTarget

	[Range(0.0f, 1.5f)]
	public float AttackSpeedOverride = 0.0f;	// if not 0, uses this attack speed override
	public bool InfiniteAmmo;				// if true, ajust our active weapons ammo count to max
	public bool CannotBePushed;
	public bool CanDodgeUnblockableWeapons;
	public bool rangedEnemy;
	[Range(0.0f, 100f)]
	public float	percentChanceToKick = 5.0f;
	[Range(0.0f, 100f)]
	public float	percentChanceZoneKick = 65.0f;
	public AIBikeController.AIType debugAIMode = AIBikeController.AIType.Standard;

	[Range(0.0f, 100f)]
	public float[]   chanceToDeflectAttackPerHitPercent = {0.0f, 10.0f, 80f, 95f};	// 0 = chance to Deflect 3 hit combo -> 2 is chance to Deflect 1 hit
	public float TimeBetweenPipebombAttacks = 2.0f;	// AI pauses after throwing pipebomb, this is the length of that pause
}
