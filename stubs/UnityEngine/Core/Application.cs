// Stand-in for the Unity engine: Application (a desktop player that is always playing; level loading by name).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		Android = 11,
		LinuxPlayer = 13,
		XboxOne = 27
	}

	public class Application
	{
		/// <summary>Environment variable that sets persistentDataPath.</summary>
		internal const string DataPathVariable = "GAME_DATA_PATH";

		internal static string s_LoadedLevelName = "";

		public static bool isPlaying { get { return true; } }

		public static bool isEditor { get { return false; } }

		/// <summary>The desktop player of the operating system this runs on.</summary>
		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
				{
					return RuntimePlatform.WindowsPlayer;
				}
				if (OperatingSystem.IsMacOS())
				{
					return RuntimePlatform.OSXPlayer;
				}
				return RuntimePlatform.LinuxPlayer;
			}
		}

		/// <summary>GAME_DATA_PATH if set, else ~/.local/share/Game.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable(DataPathVariable);
				if (!string.IsNullOrEmpty(path))
				{
					return path;
				}
				string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				return Path.Combine(home, ".local", "share", "Game");
			}
		}

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		/// <summary>Loads the level now: the old level's objects are destroyed (except DontDestroyOnLoad ones), Engine.SceneLoader builds the new one, OnLevelWasLoaded is sent.</summary>
		public static void LoadLevel(string name)
		{
			Engine.LoadLevelNow(name);
		}

		/// <summary>Quits the player at the end of the frame (OnApplicationQuit, then every object is destroyed).</summary>
		public static void Quit()
		{
			Engine.RequestQuit();
		}

		/// <summary>The load happens at the start of the first frame in which the operation's allowSceneActivation is true.</summary>
		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Engine.QueueLoad(name);
		}
	}
}
