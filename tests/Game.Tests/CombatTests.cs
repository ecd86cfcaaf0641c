using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Combat in the host's races (from the main menu through the garage and the level map): the HUD's
/// nitro, melee, ranged and reposition buttons, the road's pickups and the player's weapons, kills
/// and their rewards, the player's death, the takedown and boss missions, a rider's gun and the
/// boss's explosives. What Unity's animator and physics would send (a swing's clip events, trigger
/// entries, a collision) is sent here.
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
		Boot.Run(Boot.Step);
		Press(button, EventTriggerType.PointerUp);
	}

	/// <summary>The player's bike, which sets off triggers (a pickup, a zone or a mine) as it comes in.</summary>
	private Collider PlayerBike
	{
		get { return player.actor.UnchangingElements.GetComponent<Collider>(); }
	}

	/// <summary>What touched the trigger (a pickup beside the road or in a row): the player's bike.</summary>
	private void Touch(string pickupName)
	{
		PickupBase pickup = UnityEngine.Object.FindObjectsOfType<PickupBase>().First(p => p.name.StartsWith(pickupName));
		pickup.gameObject.SendMessage("OnTriggerEnter", PlayerBike);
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

	/// <summary>A picked-up weapon, drawn with the rider's bike in its target zone; it is ready to fire once drawn.</summary>
	private WeaponBase Draw(string pickupName, Actor enemy)
	{
		WeaponSelector weapons = player.actor.UnchangingElements.myWeaponSelectScript;
		Touch(pickupName);
		weapons.DetectZoneForAIProjectileWeapons.gameObject.SendMessage("OnTriggerEnter", enemy.UnchangingElements.GetComponent<Collider>());
		Boot.Run(0.6f);
		return weapons.currentWeaponSelected;
	}

	[Fact]
	public void APickedUpGunAimsItselfAtARiderAheadAndShootsHim()
	{
		Race(1);
		Actor enemy = Riders()[0];
		Assert.IsType<RayTraceProjectileWeapon>(Draw("Gun Pickup", enemy));
		Assert.Equal("10", player.rrHUD.UI_ammo_Amount.text);
		float health = enemy.RRHealthTracker.CurrentHealth;
		Tap(player.rrHUD.rangedAttack_btn);
		Assert.Equal(health - 20f, enemy.RRHealthTracker.CurrentHealth, 3);
		Assert.Equal("9", player.rrHUD.UI_ammo_Amount.text);
	}

	[Fact]
	public void AShotgunShotHurtsARiderAndTheShotgunEjectsItsShellOnceCocked()
	{
		Race(1);
		Actor enemy = Riders()[0];
		Assert.IsType<PlayerShotgunCombatController>(Draw("Shotgun Pickup", enemy).GetComponent<PlayerCombatController>());
		float health = enemy.RRHealthTracker.CurrentHealth;
		Tap(player.rrHUD.rangedAttack_btn);
		Assert.Equal(health - 45f, enemy.RRHealthTracker.CurrentHealth, 3);
		Assert.Equal("5", player.rrHUD.UI_ammo_Amount.text);
		Boot.Run(1f);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Rigidbody>(), body => body.name.StartsWith("Shotgun Shell"));
	}

	[Fact]
	public void TheMissileLauncherLaunchesAMissileThatBlowsUpOnTheRiderItHits()
	{
		Race(1);
		Actor enemy = Riders()[0];
		Draw("Missile Launcher Pickup", enemy);
		Tap(player.rrHUD.rangedAttack_btn);
		Missile missile = Assert.Single(UnityEngine.Object.FindObjectsOfType<Missile>());
		Assert.True(missile.MissileLaunched);
		Assert.Equal("2", player.rrHUD.UI_ammo_Amount.text);
		Vector3 launched = missile.transform.position;
		Boot.Run(0.2f);
		Assert.True(Vector3.Distance(missile.transform.position, launched) > 5f);

		// It reaches the rider: physics reports the collision, the blast hurts him and knocks him off.
		float health = enemy.RRHealthTracker.CurrentHealth;
		missile.transform.position = enemy.VehicleTransform.position + Vector3.back;
		missile.gameObject.SendMessage("OnCollisionEnter", new Collision(enemy.UnchangingElements.gameObject, enemy.RRBike.BikeRigidbody));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<ExplosionScript>());
		Assert.True(enemy.RRHealthTracker.CurrentHealth < health);
		Assert.True(enemy.RRBike.IsKnockedOffBike);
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
	public void C4StuckOnARiderBesideThePlayerBlowsUpWhenItsCountdownEnds()
	{
		Race(1);
		Actor enemy = Riders()[0];
		Touch("C4 Pickup");
		WeaponBase c4 = player.actor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected;
		Assert.Equal(WeaponBase.WeaponType.C4Explosive, c4.TypeOfWeapon);

		// A tap swings the hand; its clip turns the hand's trigger on, which comes onto the rider's body.
		Tap(player.rrHUD.rangedAttack_btn);
		GameObject rider = player.actor.RiderAnim.gameObject;
		rider.SendMessage("OnAttachStickyStart");
		Collider hand = c4.GetComponentsInChildren<StickyBombCollider>().Select(s => s.GetComponent<Collider>()).Single(c => c.enabled);
		hand.gameObject.SendMessage("OnTriggerEnter", enemy.RRRiderAttributes.mainBodyCollider);
		rider.SendMessage("OnAttachStickyEnd");
		PipebombAndC4CountDownAndFuse stuck = Assert.Single(UnityEngine.Object.FindObjectsOfType<PipebombAndC4CountDownAndFuse>(), f => f.remainingTimeOnCountdown > 0f);
		Assert.Same(enemy.RRRiderAttributes.transform, stuck.transform.parent);
		Assert.Equal("2", player.rrHUD.UI_ammo_Amount.text);

		float health = enemy.RRHealthTracker.CurrentHealth;
		Assert.True(Boot.Run(4f, () => stuck == null, null));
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
		Boot.Run(Boot.Step);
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

	/// <summary>Into the boss mission with the tank turned to the one attack, held ahead of the player as its driver would hold it.</summary>
	private TankBossScript TankWith(TankBossScript.TankBossState state, out Action heldAhead)
	{
		Race(6);
		RRAdvancedCar tank = Assert.Single(RRAdvancedCar.AllActive);
		TankBossScript boss = tank.myTankBossScript;
		foreach (TankBossScript.AbilityData ability in boss.abilitys)
		{
			ability.chanceToPerform = ability.state == state ? 100f : 0f;
		}
		boss.DeactuateTankBoss();
		boss.ActuateTankBoss(tank);
		heldAhead = () => tank.transform.position = player.actor.VehicleTransform.position + new Vector3(-3f, -0.5f, 15f);
		return boss;
	}

	[Fact]
	public void TheTankBossGunSweepsAcrossTheRoadAndItsShotsHurtThePlayer()
	{
		// Its gun alone: no missile goes off near the player.
		TankBossScript boss = TankWith(TankBossScript.TankBossState.Gun, out Action heldAhead);
		float health = player.health.CurrentHealth;
		// Its gun turns and sweeps across him.
		Assert.True(Boot.Run(12f, () => player.health.CurrentHealth < health, heldAhead));
		Assert.Equal(TankBossScript.TankBossState.Gun, boss.currentTankBossState);
	}

	[Fact]
	public void TheTankBossLaunchesAVolleyOfFourMissilesAtMarkersAroundThePlayer()
	{
		TankWith(TankBossScript.TankBossState.Missile, out Action heldAhead);
		// After 2 s, a marker every tenth of a second; each missile goes 0.6 s after its marker, the fourth ending the volley.
		Assert.True(Boot.Run(3f, () => UnityEngine.Object.FindObjectsOfType<MissileiIndicatorController>().Length > 0, heldAhead));
		Boot.Run(2f, null, heldAhead);
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<MissileiIndicatorController>().Length);
	}

	[Fact]
	public void ARiderWithAGunShootsThePlayerBesideHimOnceHeHasAimedLongEnough()
	{
		Race(GameScene.GunRiderMission);
		Actor rider = Riders().Single(r => r.UnchangingElements.myWeaponSelectScript.currentWeaponSelected is RayTraceProjectileWeapon);
		// The player's bike comes into the rider's target zone; the rider is held beside him.
		rider.UnchangingElements.myWeaponSelectScript.DetectZoneForAIProjectileWeapons.gameObject.SendMessage("OnTriggerEnter", PlayerBike);
		float health = player.health.CurrentHealth;
		Assert.True(Boot.Run(10f, () => player.health.CurrentHealth < health, () => rider.VehicleTransform.position = player.actor.VehicleTransform.position + Vector3.right * 3f));
		Assert.Equal(health - 8f, player.health.CurrentHealth, 3);
	}

	/// <summary>Into the boss mission with the tank's attacks stopped, the boss turned to the ability that arms the named weapon.</summary>
	private Actor BossWith(string weaponName)
	{
		Race(6);
		Assert.Single(RRAdvancedCar.AllActive).myTankBossScript.DeactuateTankBoss();
		Actor boss = Assert.Single(Riders());
		AIBossController ai = boss.aiBossController;
		AIBossController.AbilityData ability = ai.abilitys.Single(a => a.weaponName == weaponName);
		ability.chanceToPerform = 100f;
		ai.abilitys = ai.abilitys.OrderBy(a => a != ability).ToArray();
		ai.DeactuateAIBoss();
		ai.ActuateAIBoss();
		Assert.Equal(weaponName, boss.UnchangingElements.myWeaponSelectScript.currentWeaponSelected.WeaponName);
		return boss;
	}

	[Fact]
	public void TheBossLightsAPipeBombBesideThePlayerDropsItAndItsBlastHurtsHim()
	{
		Actor boss = BossWith("PipeBomb_ForBoss");
		AIPipeBombCombatController bomb = boss.UnchangingElements.myWeaponSelectScript.currentWeaponSelected.GetComponent<AIPipeBombCombatController>();
		// The player's bike comes into the boss's bomb detector; the boss lights a bomb once riding fast enough.
		boss.RRAIBikeController.pipeBombDetectorScript.gameObject.SendMessage("OnTriggerEnter", PlayerBike);
		Assert.True(Boot.Run(5f, () => bomb.IsACopyOfThePhysicalWeaponInHand, () => boss.VehicleTransform.position = player.actor.VehicleTransform.position + Vector3.right * 3f));
		PipebombAndC4CountDownAndFuse fuse = Assert.Single(UnityEngine.Object.FindObjectsOfType<PipebombAndC4CountDownAndFuse>(), f => f.remainingTimeOnCountdown > 0f);
		// The clip's drop event lets go; the bomb is kept beside the player until it goes off.
		boss.RiderAnim.gameObject.SendMessage("OnDropBombAnim");
		Assert.Null(fuse.transform.parent);
		float health = player.health.CurrentHealth;
		Assert.True(Boot.Run(3f, () => fuse == null, () => fuse.transform.position = player.actor.VehicleTransform.position + Vector3.right));
		Assert.Equal(health - 20f, player.health.CurrentHealth, 3);
		Assert.True(player.actor.RRBike.IsKnockedOffBike);
		Assert.False(boss.RRBike.IsKnockedOffBike);
	}

	[Fact]
	public void TheBossThrowsGrenadesIntoTheLanesAheadOfThePlayerAndTheirBlastsHurtHim()
	{
		Actor boss = BossWith("Grenade");
		float health = player.health.CurrentHealth;
		// Held 20 behind the player, within the throwing range.
		Assert.True(Boot.Run(5f, () => player.health.CurrentHealth < health, () => boss.VehicleTransform.position = player.actor.VehicleTransform.position + Vector3.back * 20f));
		// Three went off, into three of the four lanes (each marked first); 15 for each blast beside him.
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<ExplosionScript>().Length);
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<GrenadeIndicatorController>().Select(marker => marker.transform.position.x).Distinct().Count());
		Assert.Contains(health - player.health.CurrentHealth, new[] { 15f, 30f });
	}

	[Fact]
	public void TheBossLaysMinesOnTheRoadAheadAndOneBlowsUpUnderThePlayer()
	{
		BossWith("Landmine");
		Assert.True(Boot.Run(3f, () => UnityEngine.Object.FindObjectsOfType<Landmine>().Length == 2, null));
		Landmine[] mines = UnityEngine.Object.FindObjectsOfType<Landmine>();
		Assert.All(mines, mine => Assert.True(mine.transform.position.z > player.actor.VehicleTransform.position.z + 20f));
		Landmine mine = mines[0];
		float health = player.health.CurrentHealth;
		// The player's bike rides into it.
		mine.transform.position = player.actor.VehicleTransform.position;
		mine.gameObject.SendMessage("OnTriggerEnter", PlayerBike);
		Assert.Equal(health - 15f, player.health.CurrentHealth, 3);
		Assert.True(player.actor.RRBike.IsKnockedOffBike);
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
		// The wreck drives no wheel any more, the rear ones included.
		Boot.Run(0.1f);
		Assert.All(car.thisCar.allWheelColliders, wheel => Assert.Equal(0f, wheel.motorTorque));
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
