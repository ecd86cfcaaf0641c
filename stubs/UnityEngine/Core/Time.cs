// Stand-in for the Unity engine: Time, advanced by Engine.Frame (game time is scaled by timeScale; "real" time is the unscaled frame time).
namespace UnityEngine
{
	public class Time
	{
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static double s_FixedTime;
		internal static float s_DeltaTime;
		internal static float s_UnscaledDeltaTime;
		internal static float s_TimeScale = 1f;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;

		/// <summary>Scaled game time at the start of this frame (the fixed step's time inside FixedUpdate).</summary>
		public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }

		/// <summary>Scaled time since the last frame (fixedDeltaTime inside FixedUpdate).</summary>
		public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }

		public static float unscaledTime { get { return (float)s_UnscaledTime; } }

		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }

		public static float fixedTime { get { return (float)s_FixedTime; } }

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value > 0f ? (value < 100f ? value : 100f) : 0f; }
		}

		/// <summary>Seconds since start on the player loop's unscaled clock (so runs are repeatable).</summary>
		public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }

		public static int frameCount { get { return s_FrameCount; } }

		internal static void BeginFrame(float unscaledDelta)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = unscaledDelta;
			s_UnscaledTime += unscaledDelta;
			s_DeltaTime = unscaledDelta * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = 0;
			s_UnscaledTime = 0;
			s_FixedTime = 0;
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_FrameCount = 0;
			s_InFixedStep = false;
		}
	}
}
