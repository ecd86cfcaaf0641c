using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Combat in the host's races (from the main menu through the garage and the level map): the HUD's
/// nitro, melee, ranged and reposition buttons, the road's pickups, kills and their rewards, the
/// player's death, and the takedown and boss missions. What Unity's animator and physics would send
/// (a swing's clip events, trigger entries) is sent here.
/// </summary>
public class CombatTests : IDisposable
{
	private RRPlayer player;

	public CombatTests()
	{
		Engine.ResetWorld();
		Boot.Setup();
	}

	public void Dispose()
	{
		Engine.ResetWorld();
	}

	/// <summary>Into the mission's race; the save is given the mission if it is not the first.</summary>
	private void Race(int missionId)
	{
		if (missionId != 1)
		{
			Boot.Run(5f);
			SavedDataManager.playerSave.missionProgress[missionId] = 0;
		}
		Assert.True(RaceDriver.ToRace(missionId, 20f));
		player = GameMode.Current.Player;
		Boot.Run(0.5f);
	}

	private static Actor[] Riders()
	{
		return GameMode.Current.CurrentMission.AllParticipants.OfType<Actor>().Where(actor => !actor.IsPlayer).ToArray();
	}

	/// <summary>A HUD button's pointer event, as the EventSystem sends it.</summary>
	private static void Press(Button button, EventTriggerType type)
	{
		button.GetComponent<EventTrigger>().delegates.First(entry => entry.eventID == type).callback.Invoke(null);
	}

	private static void Tap(Button button)
	{
		Press(button, EventTriggerType.PointerDown);
		Boot.Run(1f / 60f);
		Press(button, EventTriggerType.PointerUp);
	}

	/// <summary>What touched the trigger: the player's bike.</summary>
	private void Touch(string pickupName)
	{
		PickupBase pickup = UnityEngine.Object.FindObjectsOfType<PickupBase>().First(p => p.name == pickupName);
		pickup.gameObject.SendMessage("OnTriggerEnter", player.actor.UnchangingElements.GetComponent<Collider>());
	}

	/// <summary>A tap of the melee button, then the swing clip's events and the blade's trigger on the rider's body.</summary>
	private void Swing(Actor enemy)
	{
		Swing(enemy.RRRiderAttributes.mainBodyCollider);
	}

	/// <summary>A swing whose blade enters the target's collider.</summary>
	private void Swing(Collider target)
	{
		MeleeCombatScript melee = player.actor.UnchangingElements.myMeleeCombatScript;
		SwingableMeleeWeapon weapon = (SwingableMeleeWeapon)player.actor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected;
		Tap(player.rrHUD.meleeAttack_btn);
		bool left = melee.currentAttackSide == MeleeCombatScript.AttackSide.LEFT;
		GameObject rider = player.actor.RiderAnim.gameObject;
		rider.SendMessage("OnWeaponSwingStart");
		rider.SendMessage(left ? "OnWeaponSwingLeftColliderEnable" : "OnWeaponSwingRightColliderEnable");
		(left ? weapon.leftSideMeleeCollider : weapon.rightSideMeleeCollider).gameObject.SendMessage("OnTriggerEnter", target);
		rider.SendMessage(left ? "OnEndSwingWeaponLeftAnim" : "OnEndSwingWeaponRightAnim");
	}

	/// <summary>Swings at a rider who never deflects until he dies.</summary>
	private void KillWithSwings(Actor enemy)
	{
		enemy.actorAISettings.chanceToDeflectAttackPerHitPercent = new float[0];
		enemy.RRAIBikeController.percentChanceToDeflectAttack = 0f;
		for (int i = 0; i < 5 && enemy.RRHealthTracker.isAlive; i++)
		{
			Swing(enemy);
			Boot.Run(0.6f);
		}
		Assert.False(enemy.RRHealthTracker.isAlive);
	}

	[Fact]
	public void TheNitroButtonBoostsTheBikeWhileHeldAndBurnsTheTank()
	{
		Race(1);
		Bike bike = player.actor.RRBike;
		Input.SetAcceleration(new Vector3(0f, -1f, 0f));
		Boot.Run(1.5f);
		float speed = bike.ForwardSpeed;
		Assert.Equal(80f, player.stats.CurrentNitro);

		Press(player.rrHUD.nitro_btn, EventTriggerType.PointerDown);
		Boot.Run(1f);
		Assert.True(bike.IsNitroOn);
		Assert.True(bike.ForwardSpeed > speed + 20f);
		Assert.InRange(player.stats.CurrentNitro, 50f, 70f);
		Assert.Equal(player.stats.CurrentNitro / 80f, player.rrHUD.UI_nitroBarFill.fillAmount, 3);

		Press(player.rrHUD.nitro_btn, EventTriggerType.PointerUp);
		Boot.Run(0.1f);
		Assert.False(bike.IsNitroOn);
	}

	[Fact]
	public void SwingsAtARiderInRangeWoundAndKillHimForTheKillsRewards()
	{
		Race(1);
		Actor enemy = Riders()[0];
		float health = enemy.RRHealthTracker.CurrentHealth;
		int cash = player.stats.currentMoney;

		Swing(enemy);
		Assert.Equal(health - 40f, enemy.RRHealthTracker.CurrentHealth, 3);

		Boot.Run(0.6f);
		KillWithSwings(enemy);
		Boot.Run(1f);
		Assert.Same(player.actor, enemy.RRHealthTracker.ActorWhoKilledUs);
		// The axe beheads: the rider's 10 coins are doubled; his drop also hands over a weapon.
		Assert.Equal(cash + 20, player.stats.currentMoney);
		Assert.Single(player.actor.UnchangingElements.myWeaponSelectScript.slotOneWeaponsList);
	}

	[Fact]
	public void APickedUpGunAimsItselfAtARiderAheadAndShootsHim()
	{
		Race(1);
		Actor enemy = Riders()[0];
		WeaponSelector weapons = player.actor.UnchangingElements.myWeaponSelectScript;
		Touch("Gun Pickup");
		Assert.IsType<RayTraceProjectileWeapon>(weapons.currentWeaponSelected);
		Assert.Equal("10", player.rrHUD.UI_ammo_Amount.text);

		// The rider's bike comes into the gun's target zone; the gun is ready once drawn.
		weapons.DetectZoneForAIProjectileWeapons.gameObject.SendMessage("OnTriggerEnter", enemy.UnchangingElements.GetComponent<Collider>());
		Boot.Run(0.6f);
		float health = enemy.RRHealthTracker.CurrentHealth;
		Tap(player.rrHUD.rangedAttack_btn);
		Assert.Equal(health - 20f, enemy.RRHealthTracker.CurrentHealth, 3);
		Assert.Equal("9", player.rrHUD.UI_ammo_Amount.text);
	}

	[Fact]
	public void APipeBombIsLitThrownAndBlowsUpBesideARiderWhenItsFuseRunsOut()
	{
		Race(1);
		Touch("Pipe Bomb Pickup");
		PlayerPipeBombCombatController bomb = player.actor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected.GetComponent<PlayerPipeBombCombatController>();
		Assert.Equal("3", player.rrHUD.UI_ammo_Amount.text);

		// The first tap lights a bomb in the hand, the second throws it (the clip's drop event lets go).
		Tap(player.rrHUD.rangedAttack_btn);
		Assert.Equal(PlayerPipeBombCombatController.EnumFuseDroppableWeaponState.FUSE_LIT, bomb.currentDroppableWeaponState);
		PipebombAndC4CountDownAndFuse fuse = UnityEngine.Object.FindObjectsOfType<PipebombAndC4CountDownAndFuse>().First(f => f.remainingTimeOnCountdown > 0f);
		Boot.Run(0.3f);
		Tap(player.rrHUD.rangedAttack_btn);
		Assert.True(player.actor.RiderAnim.RRAnimator.GetBool("throwForward"));
		player.actor.RiderAnim.gameObject.SendMessage("OnDropBombAnim");
		Rigidbody thrown = fuse.GetComponent<Rigidbody>();
		Assert.Null(fuse.transform.parent);
		Assert.False(thrown.isKinematic);
		Assert.True(thrown.velocity.y > 0f && thrown.velocity.z > player.actor.RRBike.ForwardSpeed - 1f);
		Assert.Equal("2", player.rrHUD.UI_ammo_Amount.text);

		// Kept at a rider's bike until it goes off: the blast hurts him and knocks him off.
		Actor enemy = Riders()[0];
		float health = enemy.RRHealthTracker.CurrentHealth;
		Boot.Run(2f, () => fuse == null, () => fuse.transform.position = enemy.VehicleTransform.position + Vector3.right);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ExplosionScript>());
		Assert.True(enemy.RRHealthTracker.CurrentHealth < health);
		Assert.True(enemy.RRBike.IsKnockedOffBike);
	}

	[Fact]
	public void TheMeleeAndRangedButtonsSwitchBetweenTheMeleeWeaponAndAPickedUpGun()
	{
		Race(1);
		WeaponSelector weapons = player.actor.UnchangingElements.myWeaponSelectScript;
		WeaponBase axe = weapons.currentWeaponSelected;
		Assert.False(player.rrHUD.rangedAttack_btn.gameObject.activeSelf);
		Touch("Gun Pickup");
		WeaponBase gun = weapons.currentWeaponSelected;
		Assert.NotSame(axe, gun);
		Assert.True(player.rrHUD.rangedAttack_btn.gameObject.activeSelf);

		Tap(player.rrHUD.meleeAttack_btn);
		Assert.Same(axe, weapons.currentWeaponSelected);
		Tap(player.rrHUD.rangedAttack_btn);
		Assert.Same(gun, weapons.currentWeaponSelected);
	}

	[Fact]
	public void ARowOfFourWeaponPickupsIsPlacedAcrossTheRoadAheadOfThePlayer()
	{
		Race(1);
		float playerZ = player.actor.VehicleTransform.position.z;
		// The pooled pickups not in the row are parked far below the road.
		WeaponPickup[] row = UnityEngine.Object.FindObjectsOfType<WeaponPickup>().Where(p => p.name.EndsWith("(Clone)") && p.transform.position.y > -100f).ToArray();
		Assert.Equal(new[] { -8.5f, -3f, 3f, 8.5f }, row.Select(p => p.transform.position.x).OrderBy(x => x));
		Assert.All(row, p => Assert.InRange(p.transform.position.z - playerZ, 350f, 410f));
	}

	[Fact]
	public void HealthAndNitroPickupsTopThePlayerUpAndHideForAWhile()
	{
		Race(1);
		player.health.NonInterruptingDamageAttempt(40f);
		float health = player.health.CurrentHealth;
		player.stats.CurrentNitro = 30f;

		Touch("Health Pickup");
		Touch("Nitro Pickup");
		Assert.Equal(health + 25f, player.health.CurrentHealth, 3);
		Assert.Equal(55f, player.stats.CurrentNitro, 3);

		GameObject look = UnityEngine.Object.FindObjectsOfType<ResourcePickup>().First(p => p.name == "Health Pickup").transform.Find("Look").gameObject;
		Assert.False(look.activeSelf);
		Boot.Run(4.5f);
		Assert.True(look.activeSelf);
	}

	[Fact]
	public void AnExtraLifeRevivesThePlayerOnceThenHisDeathFailsTheRace()
	{
		Race(1);
		Actor enemy = Riders()[0];
		PlayerHealthTracker health = (PlayerHealthTracker)player.health;
		Collider body = player.actor.RRRiderAttributes.mainBodyCollider;
		SwingableMeleeWeapon enemyAxe = (SwingableMeleeWeapon)enemy.UnchangingElements.myWeaponSelectScript.currentWeaponSelected;

		// The rider's swing lands on the player's body.
		enemy.RRActorController.AttackLeft_PressAndRelease();
		Boot.Run(1f / 60f);
		enemy.RiderAnim.gameObject.SendMessage("OnWeaponSwingStart");
		enemy.RiderAnim.gameObject.SendMessage("OnWeaponSwingLeftColliderEnable");
		enemyAxe.leftSideMeleeCollider.gameObject.SendMessage("OnTriggerEnter", body);
		Assert.Equal(140f, health.CurrentHealth, 3);
		Assert.Equal("140", player.rrHUD.UI_currentHPText.text);

		player.stats.extraLifeCount = 1;
		Boot.Run(1f);
		Assert.True(health.DamageDealtAttempt(1000f, enemy.gameObject, body, enemyAxe));
		Assert.True(health.isAlive);
		Assert.Equal(150f, health.CurrentHealth, 3);
		Assert.Equal(0, player.stats.extraLifeCount);

		Boot.Run(4f);
		Assert.True(health.DamageDealtAttempt(1000f, enemy.gameObject, body, enemyAxe));
		Assert.False(health.isAlive);
		Assert.Equal(GameMode.Status.FailedDied, GameMode.Current.PlaythroughStatus);
		Assert.True(GameMode.Current.CurrentMission.HasMissionEnded);
		Assert.False(GameMode.Current.CurrentMission.IsMissionWin);
		Assert.True(player.rrHUD.UI_GameOverMainText.enabled);
	}

	[Fact]
	public void TheRepositionButtonPutsTheBikeBackOnTheRoadFacingAlongIt()
	{
		Race(1);
		Bike bike = player.actor.RRBike;
		bike.transform.position += new Vector3(30f, 0f, 0f);
		bike.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

		player.rrHUD.reposition_btn.onClick.Invoke();
		// The first straight runs along +z and is 12 wide.
		Assert.InRange(bike.bikePosition.x, -6f, 6f);
		Assert.True(Vector3.Dot(bike.bikeTransformForward, Vector3.forward) > 0.99f);
		Boot.Run(0.5f);
		Assert.True(bike.ForwardSpeed > 10f);
	}

	[Fact]
	public void KillingTheTakedownTargetsInTheRaceWinsTheTakedownMission()
	{
		Race(2);
		KillEnemiesBeforeTheyEscapeMission mission = Assert.IsType<KillEnemiesBeforeTheyEscapeMission>(GameMode.Current.CurrentMission);
		Actor[] targets = Riders();

		KillWithSwings(targets[0]);
		Assert.Equal(1, mission.NumberOfTakedowns);
		Assert.False(mission.HasMissionEnded);
		KillWithSwings(targets[1]);
		Assert.Equal(2, mission.NumberOfTakedowns);
		Assert.True(mission.IsMissionWin);
	}

	[Fact]
	public void TheBossRidesAtThePlayerWithHisAbilityAndKillingHimWinsTheBossMission()
	{
		Race(6);
		Mission mission = GameMode.Current.CurrentMission;
		Actor boss = Assert.Single(Riders());
		Assert.True(boss.aiBossController.IsAIBossActuated);
		Assert.True(boss.RRAIBikeController.IsMeleeWeaponSelected);

		Swing(boss);
		Assert.True(mission.HasPlayerEngagedBoss);
		Assert.Equal("Boss", player.rrHUD.UI_bossHealthBarName.text);
		Boot.Run(0.6f);
		KillWithSwings(boss);
		Assert.True(mission.IsMissionWin);
	}

	[Fact]
	public void TheTankBossGunSweepsAcrossTheRoadAndItsShotsHurtThePlayer()
	{
		Race(6);
		RRAdvancedCar tank = Assert.Single(RRAdvancedCar.AllActive);
		TankBossScript boss = tank.myTankBossScript;
		// Its gun alone: no missile goes off near the player.
		foreach (TankBossScript.AbilityData ability in boss.abilitys)
		{
			ability.chanceToPerform = ability.state == TankBossScript.TankBossState.Gun ? 100f : 0f;
		}
		boss.DeactuateTankBoss();
		boss.ActuateTankBoss(tank);
		float health = player.health.CurrentHealth;
		// The tank held ahead of the player, as its driver would hold it, while its gun turns and sweeps across him.
		Vector3 ahead = new Vector3(-3f, -0.5f, 15f);
		Assert.True(Boot.Run(12f, () => player.health.CurrentHealth < health, () => tank.transform.position = player.actor.VehicleTransform.position + ahead));
		Assert.Equal(TankBossScript.TankBossState.Gun, boss.currentTankBossState);
	}

	/// <summary>Swings at the car's main collider until it is wrecked.</summary>
	private void Wreck(RRAdvancedCar car)
	{
		for (int i = 0; i < 10 && car.RRHealthTracker.isAlive; i++)
		{
			Swing(car.GetComponent<Collider>());
			Boot.Run(0.6f);
		}
	}

	[Fact]
	public void AHostileCarComesOnTheRoadHeldNearThePlayerAndTheAxeWrecksIt()
	{
		Race(GameScene.HostileCarMission);
		RRAdvancedCar car = Assert.Single(RRAdvancedCar.AllActive);
		Assert.True(car.IsEnemyOfPlayer && car.thisCar.AIController.enabled);
		// Ahead of the player, its driver's rubber-banding eases it off its starting speed.
		Assert.InRange(car.thisCar.ForwardSpeed, 1f, car.SpeedOnActuation - 1f);
		Assert.True(car.thisCar.throttle > 0f);

		RRAdvancedCar died = null;
		Action<RRAdvancedCar, Actor> onDied = (wreck, killer) => died = killer == player.actor ? wreck : null;
		AdvancedCarHealthTracker.AdvancedCarDied_Event += onDied;
		float health = car.RRHealthTracker.CurrentHealth;
		Swing(car.GetComponent<Collider>());
		Assert.Equal(health - 40f, car.RRHealthTracker.CurrentHealth, 3);
		Boot.Run(0.6f);
		Wreck(car);
		AdvancedCarHealthTracker.AdvancedCarDied_Event -= onDied;
		Assert.Same(car, died);
	}

	[Fact]
	public void TheTankBossAttacksFromItsCarAndWreckingItWinsTheBossMission()
	{
		Race(6);
		RRAdvancedCar tank = Assert.Single(RRAdvancedCar.AllActive);
		Assert.True(tank.myTankBossScript.IsTankBossActuated);
		// Its first attack: the gun (the camera zooms out for it) or missiles at markers ahead of the player.
		Boot.Run(3f);
		Assert.True(player.rrCamera.tankBossZoomON || UnityEngine.Object.FindObjectsOfType<MissileiIndicatorController>().Length > 0);

		Wreck(tank);
		Assert.True(GameMode.Current.CurrentMission.IsMissionWin);
	}
}
