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

		private static bool applicationReported, sceneReported, splashReported, mainMenuReported;

		/// <summary>Where the game keeps the named save file.</summary>
		public static string SaveFilePath(string fileName)
		{
			return FileHandler.GetFileHandler().GetFullPath(fileName);
		}

		/// <summary>What Unity does before the first frame: the scene hook is registered and MainMenu is loaded as the first scene.</summary>
		public static void Setup()
		{
			applicationReported = sceneReported = splashReported = mainMenuReported = false;
			foreach (string file in SaveFiles)
			{
				Console.WriteLine("[host] " + (File.Exists(SaveFilePath(file)) ? "found " : "no ") + file + " in " + Application.persistentDataPath);
			}
			Scenes.Register();
			Engine.LoadFirstScene(RRScene.MainMenu.GetName());
		}

		/// <summary>Runs the player loop for the given seconds of game time, at the fixed step.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / Step);
			for (int i = 0; i < frames; i++)
			{
				Engine.Frame(Step);
				Report();
			}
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
			string at = "[host] " + Time.unscaledTime.ToString("0.00", CultureInfo.InvariantCulture) + " s: ";
			if (!applicationReported && overseer != null && overseer.IsInitializedForApplication)
			{
				applicationReported = true;
				Console.WriteLine(at + "application stage initialized");
			}
			if (!sceneReported && overseer != null && overseer.IsInitializedForScene)
			{
				sceneReported = true;
				Console.WriteLine(at + "scene stage initialized (" + Application.loadedLevelName + ")");
			}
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
	}

	public static class Program
	{
		/// <summary>dotnet run --project host -- [--data DIR] [SECONDS]</summary>
		public static int Main(string[] args)
		{
			float seconds = 10f;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
				{
					Environment.SetEnvironmentVariable(Boot.DataPathVariable, args[++i]);
				}
				else if (!float.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				{
					Console.Error.WriteLine("usage: dotnet run --project host -- [--data DIR] [SECONDS]");
					return 2;
				}
			}
			Boot.Setup();
			Boot.Run(seconds);
			Boot.Quit();
			return 0;
		}
	}
}
