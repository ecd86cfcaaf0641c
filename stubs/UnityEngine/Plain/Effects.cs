// Stand-in for the Unity engine: particle systems, gizmos and immediate-mode GUI layout (nothing is emitted or drawn).
namespace UnityEngine
{
	/// <summary>Keeps whether it is playing: Play starts it, Stop ends it.</summary>
	public sealed class ParticleSystem : Component
	{
		private bool m_PlayOnAwake = true;

		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		[NotCopied] private bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }

		public float emissionRate { get; set; }

		public void Play()
		{
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}

	/// <summary>Editor drawing; only the colour and matrix are kept.</summary>
	public class Gizmos
	{
		private static Color s_Color = Color.white;
		private static Matrix4x4 s_Matrix = Matrix4x4.identity;

		public static Color color { get { return s_Color; } set { s_Color = value; } }

		public static Matrix4x4 matrix { get { return s_Matrix; } set { s_Matrix = value; } }

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawIcon(Vector3 center, string name, bool allowScaling)
		{
		}
	}

	public class GUIStyle
	{
		public string name { get; set; }

		public static implicit operator GUIStyle(string str)
		{
			GUIStyle style = new GUIStyle();
			style.name = str;
			return style;
		}
	}

	public sealed class GUILayoutOption
	{
	}

	/// <summary>Immediate-mode GUI; there is no screen, so nothing is laid out.</summary>
	public class GUILayout
	{
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		public static void Label(string text, params GUILayoutOption[] options)
		{
		}
	}
}
