using UnityEngine;
using System.Linq.Expressions;
using BradaNo.Tools;
using System;

[Serializable]
public class Level
{
    /// <summary>
    /// The mission group that this level will choose from. Each scene has multiple mission groups,
    /// corresponding to different sections of the scene.
    /// </summary>
    ///
    [Tooltip("The mission group that this level will choose from. Each scene has multiple mission groups, corresponding to different sections of the scene.")]
    [SerializeField] Mission.Group missionGroup;

    /// <summary>
    /// The scene where our level will take place.
    /// </summary>
    [SerializeField]
    [Tooltip("The scene where our level will take place.")]
    RRScene scene = RRScene.Unknown;

    /// <summary>
    /// The default level is just a reference to an empty scene with a null mission group.
    /// </summary>
    public static readonly Level Empty = new Level( RRScene.Unknown, Mission.Group.NULL );

    public Level( RRScene scene, Mission.Group missionGroup )
    {
        this.scene = scene;
        this.missionGroup = missionGroup;
    }
    
    public RRScene Scene{ get { return scene; } }
    public Mission.Group MissionGroup { get { return missionGroup; } }

    /// <summary>
    /// Returns the field's name rather than its value, so the names track renames of scene and
    /// missionGroup.
    /// </summary>
    public string SceneFieldName
    {
        get{ return PDUtility.GetMemberName<RRScene>( () => scene ); }
    }
    public string GroupFieldName
    {
        get{ return PDUtility.GetMemberName<Mission.Group>( () => missionGroup ); }
    }
}
