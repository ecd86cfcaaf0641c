/*
 * Sorts a RuntimePlatform value into Windows, OSX or Linux and builds feature checks from those
 * groups. IsDesktop is the union of the three OS checks, and the resolution and windowed-mode
 * checks also exclude the editor through Application.isEditor.
 */
namespace BradaNo.Tools
{
	using UnityEngine;

	public static class PlatformExtensions
	{
		public static bool IsWindows(this RuntimePlatform platform)
		{
			switch(platform)
			{
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsWebPlayer:
				return true;

			default:
				return false;
			}
		}

		public static bool IsWindows32(this RuntimePlatform platform)
		{
			// Word size is read from the OS description string: Windows counts as 32-bit when
			// SystemInfo.operatingSystem has no "64" in it.
			return IsWindows(platform) && !SystemInfo.operatingSystem.Contains("64");
		}

		public static bool IsOSX(this RuntimePlatform platform)
		{
			switch(platform)
			{
			case RuntimePlatform.OSXDashboardPlayer:
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXWebPlayer:
				return true;
				
			default:
				return false;
			}
		}

		public static bool IsLinux(this RuntimePlatform platform)
		{
			// Only LinuxPlayer matches, so no other Linux value counts here or in IsDesktop.
			return platform == RuntimePlatform.LinuxPlayer;
		}

		public static bool IsDesktop(this RuntimePlatform platform)
		{
			return IsWindows(platform) || IsOSX(platform) || IsLinux(platform);
		}

		public static bool SupportsResolutionChanging(this RuntimePlatform platform)
		{
			return !Application.isEditor && IsDesktop(platform);
		}

		public static bool SupportsWindowedMode(this RuntimePlatform platform)
		{
			return !Application.isEditor && IsDesktop(platform);
		}

		public static bool SupportsKeyboard(this RuntimePlatform platform)
		{
			return IsDesktop(platform);
		}

		public static bool SupportsSteam(this RuntimePlatform platform)
		{
			return IsDesktop(platform);
		}
	}
}
