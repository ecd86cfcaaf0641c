// The start: plays Unity's part (sets the engine stand-in up, builds the first scene, runs the player loop, quits).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Boot
	{
		/// <summary>The player loop's fixed frame time.</summary>
		public const float Step = 1f / 60f;

		/// <summary>Where Application.persistentDataPath points (the engine stand-in reads it).</summary>
		public const string DataPathVariable = "GAME_DATA_PATH";

		/// <summary>The game's save files (SavedDataManager's names), under the data folder.</summary>
		public static readonly string[] SaveFiles = { "PlayerData.save", "GameSettings.dat" };

		private static bool applicationReported, splashReported, mainMenuReported, resultsReported;
		private static string sceneReported;
		private static Mission missionReported, storeReported;

		/// <summary>Where the game keeps the named save file.</summary>
		public static string SaveFilePath(string fileName)
		{
			return FileHandler.GetFileHandler().GetFullPath(fileName);
		}

		/// <summary>What Unity does before the first frame: the scene hook is registered and MainMenu is loaded as the first scene.</summary>
		public static void Setup()
		{
			Setup(RRScene.MainMenu);
		}

		/// <summary>As Setup, with the given scene loaded first.</summary>
		public static void Setup(RRScene firstScene)
		{
			applicationReported = splashReported = mainMenuReported = resultsReported = false;
			sceneReported = null;
			missionReported = storeReported = null;
			foreach (string file in SaveFiles)
			{
				Console.WriteLine("[host] " + (File.Exists(SaveFilePath(file)) ? "found " : "no ") + file + " in " + Application.persistentDataPath);
			}
			Scenes.Register();
			Engine.LoadFirstScene(firstScene.GetName());
		}

		/// <summary>Runs the player loop for the given seconds, at the fixed step.</summary>
		public static void Run(float seconds)
		{
			Run(seconds, null, null);
		}

		/// <summary>
		/// Runs the player loop for at most the given seconds, each frame followed by the engine's trigger
		/// messages for end zones; before each frame, beforeFrame (input) runs. Stops early, returning
		/// true, once until holds.
		/// </summary>
		public static bool Run(float seconds, Func<bool> until, Action beforeFrame)
		{
			int frames = (int)Math.Ceiling(seconds / Step);
			for (int i = 0; i < frames && !Engine.HasQuit; i++)
			{
				if (until != null && until())
				{
					return true;
				}
				if (beforeFrame != null)
				{
					beforeFrame();
				}
				Engine.Frame(Step);
				EndZoneTriggers.Step();
				Report();
			}
			return until != null && until();
		}

		/// <summary>The time stamp of the host's notes.</summary>
		public static string Now
		{
			get { return Time.unscaledTime.ToString("0.00", CultureInfo.InvariantCulture) + " s: "; }
		}

		/// <summary>Quitting as the player does: OnApplicationQuit, then every object goes.</summary>
		public static void Quit()
		{
			Engine.Quit();
			Console.WriteLine("[host] quit after " + Time.unscaledTime.ToString("0.00", CultureInfo.InvariantCulture) + " s");
			foreach (string file in SaveFiles)
			{
				FileInfo info = new FileInfo(SaveFilePath(file));
				Console.WriteLine("[host] " + (info.Exists ? file + ": " + info.Length + " bytes, written " + info.LastWriteTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture) : "no " + file));
			}
		}

		/// <summary>The host's notes on how far the boot has come (the game's own stage logs are switched off by Overseer.Start).</summary>
		private static void Report()
		{
			Overseer overseer = UnityEngine.Object.FindObjectOfType<Overseer>();
			string at = "[host] " + Now;
			if (!applicationReported && overseer != null && overseer.IsInitializedForApplication)
			{
				applicationReported = true;
				Console.WriteLine(at + "application stage initialized");
			}
			if (overseer == null || !overseer.IsInitializedForScene)
			{
				sceneReported = null;
			}
			else if (sceneReported == null)
			{
				sceneReported = Application.loadedLevelName;
				Console.WriteLine(at + "scene stage initialized (" + sceneReported + ")");
			}
			ReportRace(at);
			GUIManager guiManager = UnityEngine.Object.FindObjectOfType<GUIManager>();
			if (!splashReported && guiManager != null && GUIManager.SplashScreenControl.gameObject.activeInHierarchy)
			{
				splashReported = true;
				Console.WriteLine(at + "title splash shown");
			}
			if (!mainMenuReported && guiManager != null && GUIManager.MainMenu.IsShowing)
			{
				mainMenuReported = true;
				SavedDataManager.PlayerSave save = SavedDataManager.playerSave;
				Console.WriteLine(at + "main menu shown (save: " + save.MoneyAcquired + " coins, " + save.usedBike + ", " + save.usedRider + ", " + save.usedWeapon + ")");
			}
		}

		/// <summary>The race's notes: the mission starting, its end, and the results screen.</summary>
		private static void ReportRace(string at)
		{
			Mission mission = GameMode.Current != null ? GameMode.Current.CurrentMission : null;
			if (mission != null && mission != storeReported && !mission.IsActuated && GUIManager.StoreMenu.IsShowing)
			{
				storeReported = mission;
				Console.WriteLine(at + "pre-race store up for mission " + mission.ID + " '" + mission.Name + "', waiting for Start");
			}
			if (mission != null && mission != missionReported && mission.IsActuated)
			{
				missionReported = mission;
				resultsReported = false;
				Console.WriteLine(at + "race started: mission " + mission.ID + " '" + mission.Name + "' (" + mission.MissionType + ", " + mission.missionDifficulty
					+ "), " + Manager<SceneManager>.Instance.mainRoad.nodes.Length + " road nodes, " + Actor.AllActuated.Count + " riders on the road");
			}
			if (mission != null && mission == missionReported && mission.HasMissionEnded && !resultsReported && GUIManager.QuickRaceResultsMenu.IsShowing)
			{
				resultsReported = true;
				RaceMission race = mission as RaceMission;
				string place = "";
				if (race != null)
				{
					foreach (RaceResult result in race.Results.Values)
					{
						place += result.participant.IsPlayer ? ", the player placed " + (result.finishPosition + 1) + " of " + race.Results.Count : "";
					}
				}
				Console.WriteLine(at + "mission " + mission.ID + " " + (mission.IsMissionWin ? "won" : "failed") + " after " + mission.MissionTime.ToString("0.00", CultureInfo.InvariantCulture)
					+ " s of race time" + place + EndlessNote(mission) + "; results shown (save: " + SavedDataManager.playerSave.MoneyAcquired + " coins"
					+ (mission is EndlessMission ? "" : ", mission progress " + SavedDataManager.playerSave.GetMissionProgressByID(mission.ID)) + ")");
			}
		}

		/// <summary>An endless run's distance, kills and reward, for the host's notes (nothing for another mission).</summary>
		public static string EndlessNote(Mission mission)
		{
			EndlessMission run = mission as EndlessMission;
			return run == null ? "" : ", " + (int)run.distance + " m ridden, " + run.NumKilled + " kills, reward " + (int)run.GetReward();
		}
	}

	public static class Program
	{
		/// <summary>dotnet run --project host -- [--data DIR] [--race MISSION_ID | --endless] [--scene NAME] [--game-mode TYPE] [SECONDS]</summary>
		public static int Main(string[] args)
		{
			float seconds = 10f;
			int raceMission = 0;
			bool endless = false;
			RRScene scene = RRScene.MainMenu;
			GameMode.Type gameMode;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
				{
					Environment.SetEnvironmentVariable(Boot.DataPathVariable, args[++i]);
				}
				else if (args[i] == "--race" && i + 1 < args.Length && int.TryParse(args[i + 1], out raceMission))
				{
					i++;
				}
				else if (args[i] == "--endless")
				{
					endless = true;
				}
				else if (args[i] == "--scene" && i + 1 < args.Length && Enum.TryParse(args[i + 1], out scene))
				{
					i++;
				}
				else if (args[i] == "--game-mode" && i + 1 < args.Length && Enum.TryParse(args[i + 1], out gameMode))
				{
					// The editor's debug setting: the game mode a level opened directly starts in.
					RRDebug.DefaultGameType = gameMode;
					i++;
				}
				else if (!float.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				{
					Console.Error.WriteLine("usage: dotnet run --project host -- [--data DIR] [--race MISSION_ID | --endless] [--scene NAME] [--game-mode TYPE] [SECONDS]");
					return 2;
				}
			}
			Boot.Setup(scene);
			if (raceMission > 0)
			{
				RaceDriver.Play(raceMission, seconds);
			}
			else if (endless)
			{
				RaceDriver.PlayEndless(seconds);
			}
			else
			{
				Boot.Run(seconds);
			}
			Boot.Quit();
			return 0;
		}
	}
}
