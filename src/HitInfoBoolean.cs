using System;
using UnityEngine;

/// <summary>
/// A ray cast's result: whether it hit, and what.
/// </summary>
[Serializable]
public class HitInfoBoolean
{
	public bool hit;
	public RaycastHit hitInfo;
}
