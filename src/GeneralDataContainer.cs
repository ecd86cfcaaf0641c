/*
 * Asset of shared scene settings: layer numbers, prefabs, mission references, a boss icon and the
 * sizes of the popup damage numbers. Most values are exposed through read-only properties, while
 * OnEnable builds the read-only collection views and copies the endless mission reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class GeneralDataContainer : ScriptableObject
{
    [SerializeField] int roadLayer;
    [SerializeField] int guiLayer;
    [SerializeField] LayerMask spawnBlockingLayerMask;
    [SerializeField] int[] playerCameraLayers;
    [SerializeField] ActorUnchangingElements actorUnchangingElementsPrefab;
    [SerializeField] Actor playerActorPrefab;
    [SerializeField] RagdollController ragdollPrefab;
    [SerializeField] ParticleSystem advancedCarFirePrefab;
    [SerializeField] List<MissionReference> quickRaceMissions;
    [SerializeField] MissionReference endlessMission;
    [SerializeField] Texture2D bossIcon;
    /// <summary>
    /// The inspector keeps this multiplier between 1 and 4.
    /// </summary>
    [SerializeField, Range(1f, 4f)] float decapMultiplier;
    [Tooltip("The prefab that will appear above actors' heads when they take damage, receive HP, etc.")]
    [SerializeField] PopupNumberCanvas popupNumberPrefab;
    /// <summary>
    /// Each popup size is held between 1 and 20 by the inspector range.
    /// </summary>
    [SerializeField, Range(1f, 20f)] float defaultPopUpSize;
    [SerializeField, Range(1f, 20f)] float critHitPopUpSize;
    [SerializeField, Range(1f, 20f)] float reducedDmgPopUpSize;

    public int RoadLayer => roadLayer;
    public LayerMask SpawnBlockingLayerMask => spawnBlockingLayerMask;
    public ActorUnchangingElements RRActorUnchangingElementsPrefab => actorUnchangingElementsPrefab;
    public Actor PlayerActorPrefab => playerActorPrefab;
    public RagdollController RagdollPrefab => ragdollPrefab;
    public Texture2D BossIcon => bossIcon;
    public float DecapMultiplier => decapMultiplier;
    public PopupNumberCanvas PopupNumberPrefab => popupNumberPrefab;
    public float DefaultPopUpSize => defaultPopUpSize;
    public float CritHitPopUpSize => critHitPopUpSize;
    public float ReducedDmgPopUpSize => reducedDmgPopUpSize;
    public int GUILayer => guiLayer;

    /// <summary>
    /// These three properties stay null until OnEnable has run.
    /// </summary>
    public ReadOnlyCollection<MissionReference> QuickRaceMissions { get; private set; }
    public MissionReference EndlessMission { get; private set; }
    public ReadOnlyCollection<int> PlayerCameraLayers { get; private set; }
    public ParticleSystem AdvancedCarFirePrefab => advancedCarFirePrefab;

    void OnEnable()
    {
        if (playerCameraLayers == null)
        {
            // With no layers assigned, the view holds four zeros, so reads at indexes 0 to 3 still
            // succeed.
            playerCameraLayers = new int[4];
        }
        // AsReadOnly wraps the same array, so later edits to playerCameraLayers show through the
        // view.
        PlayerCameraLayers = Array.AsReadOnly(playerCameraLayers);

        if (quickRaceMissions == null)
        {
            quickRaceMissions = new List<MissionReference>();
        }
        QuickRaceMissions = quickRaceMissions.AsReadOnly();

        // Copied only on enable, so a later change to the serialized field does not reach
        // EndlessMission until the asset is enabled again.
        EndlessMission = endlessMission;
    }
}
