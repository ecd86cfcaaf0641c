using System.Collections.Generic;
using System.Collections.ObjectModel;
using BradaNo.Tools;
using UnityEngine;

/// <summary>
/// A non-descript zone that contains no spawnables.  Used for preventing spawners from spawning objects in overlapping positions.
/// </summary>
public class NoSpawnZone : TriggerZone
{
	/// <summary>
	/// Static registry of live zones, so it spans every loaded scene. Zones are added in Awake and
	/// removed in OnDestroy.
	/// </summary>
	private static List<NoSpawnZone> allInstances = new List<NoSpawnZone>();
	private static ReadOnlyCollection<NoSpawnZone> allInstancesRO;
	private BoxCollider boxCollider;

	protected override Color GizmoColor { get { return new Color (1.0f, 0f, 0f, 0.3f); } }

	public BoxCollider BoxCollider{ get { if (boxCollider == null) boxCollider = GetComponent<BoxCollider> (); return boxCollider; } }

	/// <summary>
	/// The wrapper is created once and still reflects later adds and removes.
	/// </summary>
	public static ReadOnlyCollection<NoSpawnZone> AllInstances { get { return allInstancesRO ?? (allInstancesRO = allInstances.AsReadOnly ()); } }

	void Awake ()
	{
		allInstances.Add (this);
	}

	void OnDestroy ()
	{
		allInstances.Remove (this);
	}
}
