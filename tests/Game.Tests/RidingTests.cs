using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// Riding in the host's first race (from the main menu through the garage and the level map):
/// the player's tilt and throttle driving the bike, a rider falling off and getting back on, an AI
/// rider going for the player, and a traffic car's health.
/// </summary>
public class RidingTests : IDisposable
{
	private readonly RRPlayer player;

	public RidingTests()
	{
		Engine.ResetWorld();
		Boot.Setup();
		Assert.True(RaceDriver.ToRace(1, 20f));
		player = GameMode.Current.Player;
	}

	public void Dispose()
	{
		Engine.ResetWorld();
	}

	/// <summary>The mission's AI riders, on the road beside the player.</summary>
	private static Actor[] Riders()
	{
		return GameMode.Current.CurrentMission.AllParticipants.OfType<Actor>().Where(actor => !actor.IsPlayer).ToArray();
	}

	[Fact]
	public void TheRidersTiltAndThrottleDriveAndSteerTheBike()
	{
		Bike bike = player.actor.RRBike;
		Vector3 start = bike.bikePosition;

		// The phone lies level: the auto-throttle alone drives the bike straight down the road.
		Input.SetAcceleration(new Vector3(0f, -1f, 0f));
		Boot.Run(1f);
		Assert.Equal(1f, player.actor.RRActorController.Gas);
		Assert.True(bike.wheelColliderRear.motorTorque > 0f);
		Assert.True(bike.ForwardSpeed > 10f);
		Assert.True(bike.bikePosition.z - start.z > 5f);
		Assert.InRange(bike.bikeTransformForward.x, -0.01f, 0.01f);

		// Tilting the phone to the right steers to the right.
		Input.SetAcceleration(new Vector3(0.5f, -1f, 0f));
		Boot.Run(0.5f);
		Assert.Equal(0.75f, player.actor.RRActorController.Horizontal, 3);
		Assert.True(bike.bikeTransformForward.x > 0.1f);
		Assert.True(bike.bikePosition.x - start.x > 0.1f);
		Assert.True(Vector3.Dot(bike.BikeRigidbody.velocity.normalized, bike.bikeTransformForward) > 0.99f);
	}

	[Fact]
	public void ARiderBeatenOffHisBikeIsPutBackOnTheRoadAfterAWhile()
	{
		Actor rider = Riders()[0];
		rider.actorStats.ActorCanGetKnockedOffBikeFromDamage = true;
		Bike bike = rider.RRBike;

		// A hit for more than half his health knocks him off; the bike model flies off on its own.
		Assert.True(rider.RRHealthTracker.DamageDealtAttempt(rider.RRHealthTracker.CurrentHealth * 0.9f, null, null));
		Assert.True(rider.RRHealthTracker.isAlive);
		Assert.True(bike.IsKnockedOffBike);
		Assert.False(bike.crashedBikePhysicsModel.isKinematic);
		Assert.Null(bike.rrBikeAttributes.transform.parent);

		Boot.Run(1f);
		Assert.True(bike.IsKnockedOffBike);

		Boot.Run(2.5f);
		Assert.False(bike.IsKnockedOffBike);
		Assert.True(bike.crashedBikePhysicsModel.isKinematic);
		Assert.Same(rider.UnchangingElements.transform, bike.rrBikeAttributes.transform.parent);
		// Back on the road (its first straight runs along +z, 12 wide), riding along it.
		Assert.InRange(bike.bikePosition.x, -6f, 6f);
		Assert.True(Vector3.Dot(bike.bikeTransformForward, Vector3.forward) > 0.9f);
		Assert.True(bike.ForwardSpeed > 0f);
	}

	[Fact]
	public void AnAIRiderWithAMeleeWeaponGoesForAPlayerInRangeAndSwingsAtHim()
	{
		Boot.Run(0.1f);
		// A rider beside the player at the start has him within magneting range and rides at him.
		Actor enemy = Riders().First(rider => rider.RRAIBikeController.targetParticipantWeAreMagneting == player.actor);
		AIBikeController enemyAI = enemy.RRAIBikeController;
		Assert.True(enemyAI.IsMeleeWeaponSelected);
		Assert.Equal(AIBikeController.CurrentAIDrivingAlgorithm.Combat, enemyAI.activeDrivingAlgorithm);
		Assert.True(player.actor.RRAIBikeController.WeAreTheTargetOfAMagnet);

		// The player's bike comes into its melee range: the AI (one that never kicks) swings at him.
		enemyAI.percentChanceToKick = enemyAI.percentChanceZoneKick = 0f;
		Animator enemyAnimator = enemy.RiderAnim.RRAnimator;
		Assert.False(enemyAnimator.GetBool("attackLeft") || enemyAnimator.GetBool("attackRight"));
		MeleeAndHeadturnRangeDetectionScript meleeRange = enemy.UnchangingElements.myMeleeCombatScript.meleeRangeDetectionScript;
		meleeRange.gameObject.SendMessage("OnTriggerEnter", player.actor.UnchangingElements.GetComponent<Collider>());
		Boot.Run(0.3f);
		Assert.Same(player.actor.UnchangingElements.transform, meleeRange.currentTargetToAttack_transform);
		Assert.True(enemyAnimator.GetBool("attackLeft") || enemyAnimator.GetBool("attackRight"));
	}

	[Fact]
	public void ACarTakesDamageUntilItsHealthTrackerReportsItDead()
	{
		// The traffic starts a few seconds into the race; cars still parked below the map take no hits.
		CarHealthTracker[] cars = UnityEngine.Object.FindObjectsOfType<RRCar>().Select(car => car.carHealthScript).ToArray();
		Assert.False(cars[0].DamageDealtAttempt(30f, null, null));
		Assert.True(Boot.Run(10f, () => cars.Any(car => car.IsHealthTrackerActuated), null));
		CarHealthTracker health = cars.First(car => car.IsHealthTrackerActuated);
		float maxHealth = health.MaxHealth;

		Assert.True(health.DamageDealtAttempt(maxHealth * 0.4f, null, null));
		Assert.True(health.DamageDealtAttempt(maxHealth * 0.4f, null, null));
		Assert.Equal(maxHealth * 0.2f, health.CurrentHealth, 3);
		Assert.True(health.isAlive);

		Assert.True(health.DamageDealtAttempt(maxHealth * 0.5f, null, null));
		Assert.Equal(0f, health.CurrentHealth, 3);
		Assert.False(health.isAlive);
		Assert.False(health.DamageDealtAttempt(30f, null, null));

		// Taken off the track, the car is whole for its next use.
		health.SimpleCarRemovedFromTrack();
		Assert.True(health.isAlive);
		Assert.Equal(maxHealth, health.CurrentHealth, 3);
	}
}
