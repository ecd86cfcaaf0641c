// Stand-in for the Unity engine: Input, whose keys, buttons, axes, mouse and acceleration the host or a test sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Space = 32,
		B = 98,
		I = 105,
		J = 106,
		K = 107,
		U = 117,
		Keypad5 = 261,
		Keypad7 = 263,
		Keypad9 = 265,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		PageUp = 280,
		PageDown = 281
	}

	/// <summary>
	/// Holds what the stand-in's setters put in. A key or button set down is "down" (GetKeyDown) and
	/// one set up is "up" (GetMouseButtonUp) from the set until the end of the next frame Engine.Frame runs.
	/// </summary>
	public class Input
	{
		private sealed class Switches<T>
		{
			public readonly HashSet<T> Held = new HashSet<T>();
			public readonly HashSet<T> Down = new HashSet<T>();
			public readonly HashSet<T> Up = new HashSet<T>();

			public void Set(T id, bool pressed)
			{
				if (pressed && Held.Add(id))
				{
					Down.Add(id);
				}
				else if (!pressed && Held.Remove(id))
				{
					Up.Add(id);
				}
			}

			public void EndFrame()
			{
				Down.Clear();
				Up.Clear();
			}

			public void Reset()
			{
				Held.Clear();
				EndFrame();
			}
		}

		private static readonly Switches<KeyCode> s_Keys = new Switches<KeyCode>();
		private static readonly Switches<string> s_Buttons = new Switches<string>();
		private static readonly Switches<int> s_MouseButtons = new Switches<int>();
		private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		private static Vector3 s_MousePosition;
		private static Vector3 s_Acceleration;

		// ---- Unity's API ----

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static Vector3 acceleration { get { return s_Acceleration; } }

		public static bool GetKey(KeyCode key) { return s_Keys.Held.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return s_Keys.Down.Contains(key); }

		public static bool GetButton(string buttonName) { return s_Buttons.Held.Contains(buttonName); }

		public static bool GetButtonDown(string buttonName) { return s_Buttons.Down.Contains(buttonName); }

		/// <summary>The value last set for the axis (0 for one never set).</summary>
		public static float GetAxis(string axisName)
		{
			float value;
			return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetMouseButton(int button) { return s_MouseButtons.Held.Contains(button); }

		public static bool GetMouseButtonDown(int button) { return s_MouseButtons.Down.Contains(button); }

		public static bool GetMouseButtonUp(int button) { return s_MouseButtons.Up.Contains(button); }

		// ---- the stand-in's own setters ----

		public static void SetKey(KeyCode key, bool pressed) { s_Keys.Set(key, pressed); }

		public static void SetButton(string buttonName, bool pressed) { s_Buttons.Set(buttonName, pressed); }

		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

		public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }

		public static void SetMouseButton(int button, bool pressed) { s_MouseButtons.Set(button, pressed); }

		public static void SetAcceleration(Vector3 value) { s_Acceleration = value; }

		internal static void EndFrame()
		{
			s_Keys.EndFrame();
			s_Buttons.EndFrame();
			s_MouseButtons.EndFrame();
		}

		internal static void Reset()
		{
			s_Keys.Reset();
			s_Buttons.Reset();
			s_MouseButtons.Reset();
			s_Axes.Clear();
			s_MousePosition = Vector3.zero;
			s_Acceleration = Vector3.zero;
		}
	}
}
