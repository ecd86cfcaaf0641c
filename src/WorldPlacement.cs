/*
 * Serializable position and rotation pair that RoadPlacement fills in.
 */
using UnityEngine;
using System;

[System.Serializable]
public struct WorldPlacement
{
    public Vector3 position;
    public Quaternion rotation;

    public WorldPlacement(Vector3 position, Quaternion rotation)
    {
        this.position = position;
        this.rotation = rotation;
    }

    /// <summary>
    /// Origin position with identity rotation.
    /// </summary>
    static public readonly WorldPlacement Empty = new WorldPlacement(Vector3.zero, Quaternion.identity);
}
