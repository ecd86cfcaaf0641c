using System;
using UnityEngine;

/// <summary>
/// A handle to a mission in a scene, kept in data containers and saves instead of the Mission
/// itself, which lives in its level scene.
/// </summary>
[Serializable]
public class MissionReference
{
	public static readonly MissionReference Empty = new MissionReference(RRScene.Unknown, 0, string.Empty, string.Empty);

	[SerializeField] private RRScene scene;
	[SerializeField] private int missionID;
	[SerializeField] private string name;
	[SerializeField] private string descriptionShort;
	[Tooltip("What must be done before this mission can be played; none means always open.")]
	[SerializeField] private LockCondition lockCondition;
	[Tooltip("The picture shown for this mission in the level select.")]
	[SerializeField] private Texture levelPreviewScreen;

	public MissionReference(RRScene scene, int missionID, string name, string descriptionShort)
	{
		this.scene = scene;
		this.missionID = missionID;
		this.name = name;
		this.descriptionShort = descriptionShort;
	}

	public RRScene Scene { get { return scene; } }
	public int MissionID { get { return missionID; } }
	public string Name { get { return name; } }
	public string DescriptionShort { get { return descriptionShort; } }
	public LockCondition LockCondition { get { return lockCondition; } }
	public Texture LevelPreviewScreen { get { return levelPreviewScreen; } }

	/// <summary>
	/// A mission opens once the save holds progress for it (winning a mission adds the next), and
	/// stays shut while its lock condition says so.
	/// </summary>
	public bool IsLocked
	{
		get
		{
			return !SavedDataManager.playerSave.missionProgress.ContainsKey(missionID)
				|| (lockCondition != null && lockCondition.IsLocked);
		}
	}
}
