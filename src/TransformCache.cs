/*
 * Captures a transform's parent plus its position and rotation, in local or world space, and
 * writes them back onto a transform later.
 */
using UnityEngine;

[System.Serializable]
public struct TransformCache
{
    public bool local;
    public Transform parent;
    public Vector3 position;
    public Quaternion rotation;

    public TransformCache(Vector3 position, Quaternion rotation, Transform parent = null, bool local = true)
    {
        this.local = local;
        this.parent = parent;
        this.position = position;
        this.rotation = rotation;
    }

    /// <summary>
    /// With local true, the stored values are relative to the parent recorded here, so they only
    /// reproduce the pose under that parent or an equivalent one.
    /// </summary>
    public TransformCache(Transform transform, bool local = true)
    {
        this.local = local;
        this.parent = transform.parent;
        if (local)
        {
            position = transform.localPosition;
            rotation = transform.localRotation;
        }
        else
        {
            position = transform.position;
            rotation = transform.rotation;
        }
    }

    /// <summary>
    /// With applyParent false the target keeps its current parent, and local values are then read
    /// relative to it.
    /// </summary>
    public void Apply(Transform transform, bool applyParent = true)
    {
        if (applyParent)
        {
            transform.parent = parent;
        }
        
        if (local)
        {
            transform.localPosition = position;
            transform.localRotation = rotation;
        }
        else
        {
            transform.position = position;
            transform.rotation = rotation;
        }
    }

    /// <summary>
    /// Clears parent, position and rotation but leaves the local flag unchanged.
    /// </summary>
    public void Reset()
    {
        this.parent = null;
        this.position = Vector3.zero;
        this.rotation = Quaternion.identity;
    }
}
