// Stand-in for the Unity engine: Debug, which writes the log to standard output (errors and exceptions to standard error; an exception names its object).
using System;

namespace UnityEngine
{
	public class Debug
	{
		private static bool s_DeveloperConsoleVisible;

		/// <summary>A release player: false.</summary>
		public static bool isDebugBuild { get { return false; } }

		/// <summary>Kept as set; there is no console to show.</summary>
		public static bool developerConsoleVisible
		{
			get { return s_DeveloperConsoleVisible; }
			set { s_DeveloperConsoleVisible = value; }
		}

		public static void Log(object message)
		{
			Write(Console.Out, "", message, null);
		}

		public static void Log(object message, Object context)
		{
			Write(Console.Out, "", message, context);
		}

		public static void LogWarning(object message)
		{
			Write(Console.Out, "Warning: ", message, null);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(Console.Out, "Warning: ", message, context);
		}

		public static void LogError(object message)
		{
			Write(Console.Error, "Error: ", message, null);
		}

		public static void LogError(object message, Object context)
		{
			Write(Console.Error, "Error: ", message, context);
		}

		public static void LogException(Exception exception)
		{
			Write(Console.Error, "Exception: ", exception, null);
		}

		public static void LogException(Exception exception, Object context)
		{
			Write(Console.Error, "Exception: ", exception, context);
		}

		private static void Write(System.IO.TextWriter writer, string prefix, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			if (message is Exception && !ReferenceEquals(context, null))
			{
				text += Environment.NewLine + "  (in " + context.name + ")";
			}
			writer.WriteLine(prefix + text);
		}

		// Drawing and the editor's pause/console: nothing to draw or pause in a player without graphics.

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
		{
		}

		public static void Break()
		{
		}

		public static void DebugBreak()
		{
		}

		public static void ClearDeveloperConsole()
		{
		}
	}
}
