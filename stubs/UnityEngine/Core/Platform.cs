// Stand-in for the Unity engine: Screen, SystemInfo and Resources of a player without graphics or bundled assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	/// <summary>A fixed 1280x720 window.</summary>
	public sealed class Screen
	{
		public static int width { get { return 1280; } }

		public static int height { get { return 720; } }
	}

	/// <summary>The machine this runs on; no graphics device, so no image effects or render texture formats.</summary>
	public sealed class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : ""); } }

		public static int processorCount { get { return Environment.ProcessorCount; } }

		/// <summary>Memory in megabytes.</summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024L * 1024L)); } }

		public static bool supportsImageEffects { get { return false; } }

		public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
		{
			return false;
		}
	}

	/// <summary>
	/// No Resources folder ships, so Load hands out a blank asset of the asked type named after the
	/// path (the same one for the same path); it has no prefabs, so a GameObject or component is null.
	/// </summary>
	public sealed class Resources
	{
		private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			Type type = typeof(T);
			if (path == null || type.IsAbstract || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
			{
				return null;
			}
			string key = type.FullName + ":" + path;
			Object asset;
			if (!s_Loaded.TryGetValue(key, out asset) || asset == null)
			{
				if (type.GetConstructor(Type.EmptyTypes) == null)
				{
					return null;
				}
				asset = (Object)Activator.CreateInstance(type);
				asset.name = Path.GetFileName(path);
				s_Loaded[key] = asset;
			}
			return (T)asset;
		}

		internal static void Reset()
		{
			s_Loaded.Clear();
		}
	}
}
