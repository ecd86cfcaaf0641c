/*
 * Plays one scene's music from an AudioSource on the same object. The AudioSource property finds
 * or adds that component on first use and logs an error if it had to add one. Validation turns off
 * playOnAwake, and playback starts only after the base class's per-scene initialization succeeds.
 */
using DG.Tweening;
using BradaNo.Tools;
using SGF;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SceneSpecificMusicPlayer : SceneManagerBase<SceneSpecificMusicPlayer>
{
	#region Member Fields

	#endregion

	#region Properties

	public AudioSource AudioSource
	{
		get
		{
			if (audioSource == null)
			{
				audioSource = this.GetOrAddComponent<AudioSource>(out bool added);

				if (added)
				{
					Debuger.LogError($"{typeof(SceneSpecificMusicPlayer)} is missing an {typeof(AudioSource)}. One is being added, and you should assign an appropriate audio clip.");
				}
			}
			return audioSource;
		}
	}

	#endregion

	#region Serialized Fields

	[SerializeField, HideInInspector] private AudioSource audioSource;

	#endregion

	#region Unity Methods

	private void OnValidate()
	{
		if (AudioSource!=null)
		{
			AudioSource.playOnAwake = false;
		}
	}

	private void Reset()
	{
		OnValidate();
	}

	protected override bool AttemptToInitializeForScene()
	{
		if (!base.AttemptToInitializeForScene())
		{
			return false;
		}

		AudioSource.Play();

		return true;
	}

	#endregion
}
