// Stand-in for the Unity engine: audio sources, clips and the listener (no sound; a source plays for its clip's length).
namespace UnityEngine
{
	/// <summary>A sound asset: a name and a length in seconds, nothing to play.</summary>
	public sealed class AudioClip : Object
	{
		private float m_Length;

		public AudioClip()
		{
		}

		/// <summary>The stand-in's own: a blank clip of the given name and length (the host's placeholder art).</summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			m_Length = length;
		}

		public float length { get { return m_Length; } }

		public bool isReadyToPlay { get { return true; } }
	}

	public sealed class AudioListener : Behaviour
	{
		private static float s_Volume = 1f;

		public static float volume { get { return s_Volume; } set { s_Volume = value; } }
	}

	/// <summary>
	/// Keeps its settings. Play makes it playing until Stop, or, when it does not loop and its clip
	/// has a length, until that length (scaled by the pitch) has passed on the unscaled clock.
	/// </summary>
	public sealed class AudioSource : Behaviour
	{
		private float m_Volume = 1f;
		private float m_Pitch = 1f;
		private float m_DopplerLevel = 1f;
		private bool m_PlayOnAwake = true;
		[NotCopied] private bool m_Playing;
		[NotCopied] private float m_StartTime;

		public AudioClip clip { get; set; }

		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }

		public float dopplerLevel { get { return m_DopplerLevel; } set { m_DopplerLevel = value; } }

		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		public bool loop { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing)
				{
					return false;
				}
				if (loop || clip == null || clip.length <= 0f || m_Pitch == 0f)
				{
					return true;
				}
				return Time.unscaledTime - m_StartTime < clip.length / Mathf.Abs(m_Pitch);
			}
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			m_Playing = true;
			m_StartTime = Time.unscaledTime + delay;
		}

		/// <summary>A one-shot mixes over the source and leaves its state alone.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
