using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// Keeps the scene's camera rigs. The game mode picks the mission's camera from SceneCameraEntries;
/// once it has, only that rig stays active. Scene lightings register here as well.
/// </summary>
public class RRCameraManager : Manager<RRCameraManager>
{
	/// <summary>
	/// One camera rig of the scene and the camera group it belongs to.
	/// </summary>
	[Serializable]
	public struct SceneCameraEntry
	{
		[Tooltip("The camera rig.")]
		public RRCamera camera;
		[Tooltip("The camera group of the rig; mission groups name the group they use.")]
		public RRCamera.Group group;

		/// <summary>
		/// The rig's Unity camera, or null when the entry has no rig.
		/// </summary>
		public Camera Camera
		{
			get { return camera != null ? camera.Camera : null; }
		}
	}

	private static readonly ReadOnlyCollection<SceneCameraEntry> NoEntries = new List<SceneCameraEntry>().AsReadOnly();
	private static readonly List<RRSceneLighting> sceneLightings = new List<RRSceneLighting>();

	[Tooltip("The camera rigs of this scene.")]
	[SerializeField] private List<SceneCameraEntry> sceneCameraEntries = new List<SceneCameraEntry>();

	private RRCamera appliedSceneCamera;

	/// <summary>
	/// The scene's camera rigs; empty when the scene has no camera manager.
	/// </summary>
	public static ReadOnlyCollection<SceneCameraEntry> SceneCameraEntries
	{
		get { return Instance != null ? Instance.sceneCameraEntries.AsReadOnly() : NoEntries; }
	}

	/// <summary>
	/// The rig the scene is seen through: the game mode's scene camera, otherwise the first active
	/// rig of the scene. An entry without a rig when there is none.
	/// </summary>
	public static SceneCameraEntry CurrentCamera
	{
		get
		{
			ReadOnlyCollection<SceneCameraEntry> entries = SceneCameraEntries;
			RRCamera sceneCamera = GameMode.Current != null ? GameMode.Current.SceneCamera : null;
			if (sceneCamera != null)
			{
				for (int i = 0; i < entries.Count; i++)
				{
					if (entries[i].camera == sceneCamera)
					{
						return entries[i];
					}
				}
				SceneCameraEntry modeEntry = new SceneCameraEntry();
				modeEntry.camera = sceneCamera;
				return modeEntry;
			}
			for (int i = 0; i < entries.Count; i++)
			{
				if (entries[i].camera != null && entries[i].camera.gameObject.activeInHierarchy)
				{
					return entries[i];
				}
			}
			return new SceneCameraEntry();
		}
	}

	public static void RegisterLighting(RRSceneLighting lighting)
	{
		if (lighting != null && !sceneLightings.Contains(lighting))
		{
			sceneLightings.Add(lighting);
		}
	}

	public static void UnregisterLighting(RRSceneLighting lighting)
	{
		sceneLightings.Remove(lighting);
	}

	/// <summary>
	/// When the game mode has picked a scene camera, the other rigs of the scene are switched off.
	/// </summary>
	void LateUpdate()
	{
		RRCamera sceneCamera = GameMode.Current != null ? GameMode.Current.SceneCamera : null;
		if (sceneCamera == appliedSceneCamera)
		{
			return;
		}
		appliedSceneCamera = sceneCamera;
		if (sceneCamera == null)
		{
			return;
		}
		for (int i = 0; i < sceneCameraEntries.Count; i++)
		{
			RRCamera rig = sceneCameraEntries[i].camera;
			if (rig != null)
			{
				rig.gameObject.SetActive(rig == sceneCamera);
			}
		}
	}
}
