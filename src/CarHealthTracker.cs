using UnityEngine;
using SGF;

/// <summary>
/// The health of a car (on the same object as its RRCar). It is the car participant's health tracker:
/// hits from weapons, crashes and the car parts' gun damage come here, the kill goes to whoever holds
/// the kill credit, and a car removed from the track is repaired for its next use.
/// </summary>
public class CarHealthTracker : HealthTracker
{
	[SerializeField]
	[Tooltip("The health the car starts with.")]
	private float maxHealth = 300f;
	[SerializeField]
	[Tooltip("Below this share of its max health, an advanced car bursts into flames.")]
	[Range(0f, 1f)]
	private float damagedEffectsHealthShare = 0.35f;
	[SerializeField]
	[Tooltip("How long an attacking rider keeps the kill credit for a hit.")]
	private float killCreditDuration = 4f;
	[SerializeField]
	[Tooltip("Damage popups appear this far above the car.")]
	private Vector3 healthPopupOffset = new Vector3(0f, 2.5f, 0f);

	public Participant AssociatedParticipant { get; private set; }
	public float MaxHealth { get { return maxHealth; } }

	protected override bool AttemptInitializeHealthTracker(Participant participant)
	{
		base.AttemptInitializeHealthTracker(participant);

		AssociatedParticipant = participant;
		CurrentHealth = maxHealth;
		return true;
	}

	/// <summary>
	/// Takes the damage off while the car is actuated and alive. An attacking rider claims the kill
	/// credit and sees the car's health on his HUD; at zero health the car dies.
	/// </summary>
	public override bool DamageDealtAttempt(float damageWeWantToTakeOff, GameObject attacker, Collider colliderThatWasHit, WeaponBase weaponDoingDamage = null, bool isCritAttack = false, bool isDamageReduced = false)
	{
		if (!IsHealthTrackerActuated || !isAlive) { return false; }
		if (RRDebug.InvincibleEnemies) { return false; }

		momentOfLastDamageDealt = Time.time;

		Actor attackingActor = attacker != null ? attacker.GetComponent<Actor>() : null;
		if (attackingActor != null)
		{
			ClaimCreditForKill(attackingActor, killCreditDuration, weaponDoingDamage != null ? MeleeCombatScript.KillType.Weapon : MeleeCombatScript.KillType.Bump);
		}

		SubtractFromCurrentHealth(-damageWeWantToTakeOff);

		Vector3 popupPosition = (AssociatedParticipant != null ? AssociatedParticipant.transform.position : transform.position) + healthPopupOffset;
		AttemptToDisplayHealthLossPopup(attackingActor, damageWeWantToTakeOff, popupPosition, isCritAttack, isDamageReduced);
		if (AssociatedParticipant != null)
		{
			AssociatedParticipant.UpdateOnscreenHealthAndPowershieldBarOnAttackersHUD(CurrentHealth, 0f, maxHealth, 1f, attackingActor);
		}

		RRAdvancedCar advancedCar = AssociatedParticipant as RRAdvancedCar;
		if (advancedCar != null && advancedCar.IsParticipantInitialized && CurrentHealth <= maxHealth * damagedEffectsHealthShare)
		{
			advancedCar.PlayDamagedEffects();
		}

		if (CheckForDeath())
		{
			CarDied(attackingActor);
		}
		return true;
	}

	public override void AddToCurrentHealth(float healthToAdd)
	{
		if (!isAlive) { return; }
		CurrentHealth = Mathf.Clamp(CurrentHealth + healthToAdd, 0f, maxHealth);
	}

	/// <summary>
	/// The car is taken off the track for reuse, so it is whole again.
	/// </summary>
	public void SimpleCarRemovedFromTrack()
	{
		StopAllCoroutines();
		isAlive = true;
		CurrentHealth = maxHealth;
		playerWhoWillGetCreditForKill = null;
		ActorWhoKilledUs = null;
		momentOfLastDamageDealt = -9999f;
	}

	/// <summary>
	/// Arguments are added to health, so damage arrives negative; health stays between 0 and max.
	/// </summary>
	protected override void SubtractFromCurrentHealth(float healthToSubtract)
	{
		CurrentHealth = Mathf.Clamp(CurrentHealth + healthToSubtract, 0f, maxHealth);
	}

	/// <summary>
	/// The player holding the kill credit gets the kill and the car's drops; otherwise the last
	/// attacker is named as the killer.
	/// </summary>
	protected virtual void CarDied(Actor lastAttacker)
	{
		RRPlayer creditedPlayer = playerWhoWillGetCreditForKill;
		ActorWhoKilledUs = creditedPlayer != null ? creditedPlayer.actor : lastAttacker;
		RecordWeaponKill();

		if (creditedPlayer != null && AssociatedParticipant != null && AssociatedParticipant.ItemDropPrefab != null)
		{
			ItemDropScript itemDrop = Instantiate(AssociatedParticipant.ItemDropPrefab);
			StartCoroutine(itemDrop.TransferDropsToRecipient(creditedPlayer.actor.gameObject, ActorHealthTracker.MethodOfActorDeath.KILLED_BY_EXPLOSION));
		}

		Debuger.Log(string.Format("Car '{0}' was destroyed.", AssociatedParticipant != null ? AssociatedParticipant.name : name));
		if (AssociatedParticipant != null)
		{
			AssociatedParticipant.NotifiyParticipantThatHeDied();
		}
	}
}
