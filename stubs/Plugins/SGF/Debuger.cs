// Stand-in for SGF's Debuger: logging that forwards to UnityEngine.Debug while EnableLog is on.
using System;

namespace SGF
{
	public static class Debuger
	{
		/// <summary>When false, nothing is logged.</summary>
		public static bool EnableLog = true;

		/// <summary>When true, each message starts with the wall-clock time.</summary>
		public static bool EnableTime = false;

		public static void Log(object message)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.Log(Prefix(message));
			}
		}

		public static void Log(string message, UnityEngine.Object context)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.Log(Prefix(message), context);
			}
		}

		/// <summary>The context comes first: Log(this, "message").</summary>
		public static void Log(object context, string message)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.Log(Prefix(message), context as UnityEngine.Object);
			}
		}

		public static void Log(string format, params object[] args)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.Log(Prefix(Format(format, args)));
			}
		}

		public static void LogWarning(object message)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.LogWarning(Prefix(message));
			}
		}

		public static void LogWarning(string message, UnityEngine.Object context)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.LogWarning(Prefix(message), context);
			}
		}

		/// <summary>The context comes first: LogWarning(this, "message").</summary>
		public static void LogWarning(object context, string message)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.LogWarning(Prefix(message), context as UnityEngine.Object);
			}
		}

		public static void LogWarning(string format, params object[] args)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.LogWarning(Prefix(Format(format, args)));
			}
		}

		public static void LogError(object message)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.LogError(Prefix(message));
			}
		}

		public static void LogError(string message, UnityEngine.Object context)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.LogError(Prefix(message), context);
			}
		}

		/// <summary>The context comes first: LogError(this, "message").</summary>
		public static void LogError(object context, string message)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.LogError(Prefix(message), context as UnityEngine.Object);
			}
		}

		public static void LogError(string format, params object[] args)
		{
			if (EnableLog)
			{
				UnityEngine.Debug.LogError(Prefix(Format(format, args)));
			}
		}

		/// <summary>A call with a single string binds here with no args: that string is logged as it is.</summary>
		private static string Format(string format, object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return format;
			}
			return string.Format(format, args);
		}

		private static object Prefix(object message)
		{
			if (!EnableTime)
			{
				return message;
			}
			return "[" + DateTime.Now.ToString("HH:mm:ss.fff") + "] " + message;
		}
	}
}
