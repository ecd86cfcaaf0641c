// The host's part in a race: the engine's trigger messages for mission end zones, and `--race` and `--endless`, which play a quick race or an endless run from the main menu as a player would.
using System;
using System.Collections.Generic;
using UnityEngine;
using static Host.Loader;

namespace Host
{
	/// <summary>
	/// What Unity's physics does for the finish: when a rider's bike collider comes into a mission
	/// end zone's box, the zone gets OnTriggerEnter with that collider (once per entry).
	/// </summary>
	public static class EndZoneTriggers
	{
		private static readonly HashSet<Collider> inside = new HashSet<Collider>();

		public static void Step()
		{
			MissionEndZone[] zones = UnityEngine.Object.FindObjectsOfType<MissionEndZone>();
			if (zones.Length == 0)
			{
				inside.Clear();
				return;
			}
			ActorUnchangingElements[] bikes = UnityEngine.Object.FindObjectsOfType<ActorUnchangingElements>();
			foreach (MissionEndZone zone in zones)
			{
				Collider zoneBox = zone.GetComponent<Collider>();
				foreach (ActorUnchangingElements bike in bikes)
				{
					Collider bikeBox = bike.GetComponent<Collider>();
					if (zoneBox == null || bikeBox == null)
					{
						continue;
					}
					if (!zoneBox.bounds.Intersects(bikeBox.bounds))
					{
						inside.Remove(bikeBox);
					}
					else if (inside.Add(bikeBox))
					{
						zone.gameObject.SendMessage("OnTriggerEnter", bikeBox);
					}
				}
			}
		}
	}

	/// <summary>
	/// `--race &lt;missionId&gt;`: from the main menu, the garage's Ready, the mission on the level map
	/// and the store's Start are pressed as a player presses them; the phone is held level (the
	/// bike's own throttle drives) and tilted to follow the road, until the results screen shows.
	/// `--endless` presses the main menu's endless button and the store's Start, then rides the same way.
	/// </summary>
	public static class RaceDriver
	{
		/// <summary>How far a menu may take to come up, in seconds.</summary>
		private const float MenuWait = 10f;

		/// <summary>From the main menu to the race's results screen (or the time's end); true if the results showed.</summary>
		public static bool Play(int missionId, float seconds)
		{
			float end = Time.unscaledTime + seconds;
			return ToRace(missionId, seconds) && Ride(end);
		}

		/// <summary>From the main menu to the endless run's results screen (or the time's end); true if the results showed.</summary>
		public static bool PlayEndless(float seconds)
		{
			float end = Time.unscaledTime + seconds;
			return ToEndless(seconds) && Ride(end);
		}

		/// <summary>From the main menu: the endless button and the store's Start; true once the run goes.</summary>
		public static bool ToEndless(float seconds)
		{
			float end = Time.unscaledTime + seconds;
			return PressWhenUp(() => GUIManager.MainMenu, "endlessButton", end) && StartFromStore(end - Time.unscaledTime);
		}

		/// <summary>Rides until the results screen shows or the end; true if it showed.</summary>
		private static bool Ride(float end)
		{
			if (Boot.Run(end - Time.unscaledTime, () => GUIManager.QuickRaceResultsMenu.IsShowing, Steer))
			{
				return true;
			}
			Console.WriteLine("[host] " + Boot.Now + "the race had not ended when the time was up" + Boot.EndlessNote(GameMode.Current.CurrentMission));
			return false;
		}

		/// <summary>From the main menu: the garage's Ready, the mission on the level map and the store's Start; true once the race runs.</summary>
		public static bool ToRace(int missionId, float seconds)
		{
			float end = Time.unscaledTime + seconds;
			if (!PressWhenUp(() => GUIManager.MainMenu, "garageButton", end) || !PressWhenUp(() => GUIManager.BikeSelectionMenu, "readyButton", end))
			{
				return false;
			}

			QuickRaceLevelSelectMenu levelMap = GUIManager.QuickRaceLevelSelectMenu;
			if (!Wait(() => IsUp(levelMap), end, "the level map"))
			{
				return false;
			}
			GUIQuickRaceListItem item = Get<List<GUIQuickRaceListItem>>(levelMap, "activeListItems").Find(i => i.missionReference.MissionID == missionId);
			if (item == null || !item.MissionButton.IsClickable)
			{
				Console.WriteLine("[host] " + Boot.Now + "mission " + missionId + (item == null ? " is not on the level map" : " is locked on the level map"));
				return false;
			}
			Console.WriteLine("[host] " + Boot.Now + "level map: mission " + missionId + " '" + item.missionReference.Name + "' chosen");
			GUIInputManager.SystemSelection.Press(item.MissionButton, true, true);
			return StartFromStore(end - Time.unscaledTime);
		}

		/// <summary>Once the level is loaded and its pre-race store up: Start; true once the race runs.</summary>
		public static bool StartFromStore(float seconds)
		{
			float end = Time.unscaledTime + seconds;
			return PressWhenUp(() => GUIManager.StoreMenu, "startButton", end) && Wait(() => Mission.IsMissionActuated, end, "the race");
		}

		/// <summary>The phone held level, tilted toward the road a few nodes ahead of the player's bike.</summary>
		private static void Steer()
		{
			RRPlayer player = GameMode.Current != null ? GameMode.Current.Player : null;
			RoadNode[] nodes = Manager<SceneManager>.Instance != null ? Manager<SceneManager>.Instance.mainRoad.nodes : null;
			float tilt = 0f;
			if (player != null && player.actor != null && player.actor.RRRoadPosition != null && nodes != null && nodes.Length > 0)
			{
				Transform bike = player.actor.VehicleTransform;
				Vector3 ahead = nodes[Mathf.Min(player.actor.RRRoadPosition.NextNodeIndex + 3, nodes.Length - 1)].position - bike.position;
				Vector3 forward = bike.forward;
				float angle = Mathf.Atan2(forward.x * ahead.z - forward.z * ahead.x, forward.x * ahead.x + forward.z * ahead.z) * Mathf.Rad2Deg;
				tilt = Mathf.Clamp(-angle / 30f, -0.6f, 0.6f);
			}
			Input.SetAcceleration(new Vector3(tilt, -1f, 0f));
		}

		/// <summary>Fully shown, and taking input.</summary>
		private static bool IsUp(GUIPopup menu)
		{
			return menu != null && menu.IsShowing && menu.IsInteractive && menu.GetComponent<UIPanel>().alpha >= 1f && GUIInputManager.CurrentSelectionLayer.popup == menu;
		}

		/// <summary>Once the menu (null until the GUI exists) is up and takes input, its button is pressed.</summary>
		private static bool PressWhenUp(Func<GUIPopup> menu, string buttonField, float end)
		{
			Func<GUIInteractable> button = () => Get<GUIInteractable>(menu(), buttonField);
			if (!Wait(() => UnityEngine.Object.FindObjectOfType<GUIManager>() != null && IsUp(menu()) && button().IsInteractive, end, buttonField))
			{
				return false;
			}
			Console.WriteLine("[host] " + Boot.Now + menu().name + ": " + buttonField + " pressed");
			GUIInputManager.SystemSelection.Press(button(), true, true);
			return true;
		}

		private static bool Wait(Func<bool> condition, float end, string what)
		{
			if (Boot.Run(Math.Min(MenuWait, end - Time.unscaledTime), condition, null))
			{
				return true;
			}
			Console.WriteLine("[host] " + Boot.Now + "gave up waiting for " + what);
			return false;
		}
	}
}
