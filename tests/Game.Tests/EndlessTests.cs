/*
 * Drives an endless run, which is entered through the race driver after the default boot. The
 * phone's tilt is held fixed, so the bike's own throttle keeps it moving along the road. Each test
 * then advances game time with Boot.Run, optionally passing a stop condition and an action
 * repeated on each step. One test covers the summoned riders, a kill, and the player's death
 * leading to the results screen's endless layout and payout. The other waits for the road to
 * recentre and checks that the nodes and a rider's offset from the player survive the shift.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using static Host.Loader;

/// <summary>
/// The endless run from the main menu's endless button: its summoned riders, its distance and
/// kills, the results screen's endless layout, and the road that recentres the world.
/// </summary>
public class EndlessTests : IDisposable
{
	private RRPlayer player;

	public EndlessTests()
	{
		Engine.ResetWorld();
		Boot.Setup();
		Assert.True(RaceDriver.ToEndless(20f));
		player = GameMode.Current.Player;
		// The phone held level: the bike's own throttle drives it down the straight road.
		Input.SetAcceleration(new Vector3(0f, -1f, 0f));
	}

	public void Dispose()
	{
		Engine.ResetWorld();
	}

	/// <summary>
	/// Every actuated actor except the player, so the list is empty until the run summons riders.
	/// </summary>
	private static Actor[] Riders()
	{
		return Actor.AllActuated.Where(actor => !actor.IsPlayer).ToArray();
	}

	private static WeaponBase WeaponOf(Actor actor)
	{
		return actor.UnchangingElements.myWeaponSelectScript.currentWeaponSelected;
	}

	[Fact]
	public void TheEndlessButtonStartsARunWhoseRidersComeAndComeBackAndWhoseResultsPayTheDistanceAndKills()
	{
		EndlessMission run = Assert.IsType<EndlessMission>(GameMode.Current.CurrentMission);
		Assert.True(Manager<SceneManager>.Instance.roadManager.IsEndless);
		Assert.Empty(Riders());

		Boot.Run(5f);
		Actor rider = Riders().First();
		Assert.True(rider.isEndlessSummond);
		Assert.True(run.distance > 100f);

		// A kill counts, and the endless rider comes back on the road a while after it.
		Assert.True(rider.RRHealthTracker.DamageDealtAttempt(1000f, player.actor.gameObject, rider.RRRiderAttributes.mainBodyCollider, WeaponOf(player.actor)));
		Assert.Equal(1, run.NumKilled);
		Assert.True(player.rrHUD.UI_EndlessKillNumber.gameObject.activeSelf);
		Assert.Equal("1", player.rrHUD.UI_EndlessKillNumber.text);
		// Waits for the same actor object to be actuated and alive again, which shows that a
		// killed endless rider is reused.
		Assert.True(Boot.Run(15f, () => rider.IsParticipantActuated && rider.RRHealthTracker.isAlive, null));

		// Coins are read before the death so that only the run's reward is compared. For example,
		// 500 coins and a reward of 120 must give 620.
		int coins = SavedDataManager.playerSave.MoneyAcquired;
		Assert.True(player.health.DamageDealtAttempt(1000f, rider.gameObject, player.actor.RRRiderAttributes.mainBodyCollider, WeaponOf(rider)));
		QuickRaceResultsMenu results = GUIManager.QuickRaceResultsMenu;
		Assert.True(Boot.Run(10f, () => results.IsShowing, null));
		Assert.True(Get<GameObject>(results, "endlessMode").activeSelf);
		Assert.False(Get<GameObject>(results, "normalMode").activeSelf);
		// The cast truncates the distance, so 1234.7 is shown as "1234m".
		Assert.Equal((int)run.distance + "m", Get<UILabel>(results, "distanceLabel").text);
		Assert.Equal("1", Get<UILabel>(results, "killNumbersLabel").text);
		Assert.Equal(coins + (int)run.GetReward(), SavedDataManager.playerSave.MoneyAcquired);
	}

	[Fact]
	public void TheRoadRecentresTheWorldAndTheRidersKeepTheirPlaceBesideThePlayer()
	{
		RoadManager road = Manager<SceneManager>.Instance.roadManager;
		int nodes = road.nodes.Count;
		Vector3 offset = Vector3.zero;
		// Keeps the last shift passed in, so a zero vector means no recentre has happened yet.
		road.onRecenterEvent += moved => offset = moved;
		Actor rider = null;
		Vector3 gap = Vector3.zero;

		// Each step records the first rider's gap from the player, so the last record comes from
		// just before the run stops.
		Assert.True(Boot.Run(20f, () => offset != Vector3.zero, () =>
		{
			rider = Riders().FirstOrDefault();
			gap = rider != null ? rider.VehicleTransform.position - player.actor.VehicleTransform.position : gap;
		}));

		Assert.Equal(nodes, road.nodes.Count);
		Assert.Equal(road.transform.position, road.nodes[0].position);
		// The player's z below the shift shows he was moved back with the world.
		Assert.True(player.actor.VehicleTransform.position.z < offset.z);
		// Allows 5 units of drift; a rider left out of the shift would be off by the whole offset.
		Assert.InRange((rider.VehicleTransform.position - player.actor.VehicleTransform.position - gap).magnitude, 0f, 5f);
	}
}
