using BradaNo.Tools;
using UnityEngine;

/// <summary>
/// A base class for Mission components that run NGUI flows or fire code based on a player entering a volume.
/// </summary>
public abstract class TriggerZone : MonoBehaviour
{
	/// <summary>
	/// Serialized, so a collider found once stays cached. It is fetched again when null or
	/// destroyed.
	/// </summary>
	[HideInInspector, SerializeField]
	private Collider cachedCollider;

	protected virtual Color GizmoColor{ get { return new Color (1f, 1f, 1f, 0.3f); } }

	public Collider Collider { get { if (cachedCollider == null) cachedCollider = GetComponent<Collider> (); return cachedCollider; } }

	/// <summary>
	/// Draws a unit cube in local space, so the transform's scale sets the drawn size. The matrix
	/// is reset afterwards so later gizmos draw in world space.
	/// </summary>
	protected virtual void OnDrawGizmos ()
	{
		Gizmos.color = GizmoColor;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube (Vector3.zero, Vector3.one);
		Gizmos.matrix = Matrix4x4.identity;
	}
}
