/*
 * Extension methods on Unity's Transform for changing single position axes, parenting children and
 * setting scale. Each axis setter reads the whole position vector, changes the chosen components
 * and assigns the vector back, because Vector3 is a struct and a component of the returned copy
 * can't be set in place. The SetLocal and SetGlobal axis methods return nothing. The SetPos,
 * SetLocalPos and SetScale family returns the same Transform so calls can be chained, e.g.
 * t.SetScale(2f).SetPosY(0f). The GetOrAddComponent overloads forward to GetOrAddComponent on the
 * owning GameObject.
 */
using UnityEngine;

namespace BradaNo.Tools
{
	public static class TransformExtensions
	{
		#region Public Methods

		/// <summary>
		/// Works in the parent's coordinate space, and the other axes keep their values: local (1,
		/// 2, 3) with x = 5 becomes (5, 2, 3).
		/// </summary>
		public static void SetLocalX(this Transform transform, float x)
		{
			Vector3 newPosition = transform.localPosition;
			newPosition.x = x;
			transform.localPosition = newPosition;
		}

		public static void SetLocalY(this Transform transform, float y)
		{
			Vector3 newPosition = transform.localPosition;
			newPosition.y = y;
			transform.localPosition = newPosition;
		}

		public static void SetLocalZ(this Transform transform, float z)
		{
			Vector3 newPosition = transform.localPosition;
			newPosition.z = z;
			transform.localPosition = newPosition;
		}

		public static void SetLocalXY(this Transform transform, float x, float y)
		{
			Vector3 newPosition = transform.localPosition;
			newPosition.x = x;
			newPosition.y = y;
			transform.localPosition = newPosition;
		}

		/// <summary>
		/// Same read-modify-write as the local setters, but on the world position, so the resulting
		/// local position depends on the parent's transform.
		/// </summary>
		public static void SetGlobalX(this Transform transform, float x)
		{
			Vector3 newPosition = transform.position;
			newPosition.x = x;
			transform.position = newPosition;
		}

		public static void SetGlobalY(this Transform transform, float y)
		{
			Vector3 newPosition = transform.position;
			newPosition.y = y;
			transform.position = newPosition;
		}

		public static void SetGlobalZ(this Transform transform, float z)
		{
			Vector3 newPosition = transform.position;
			newPosition.z = z;
			transform.position = newPosition;
		}

		public static void SetGlobalXY(this Transform transform, float x, float y)
		{
			Vector3 newPosition = transform.position;
			newPosition.x = x;
			newPosition.y = y;
			transform.position = newPosition;
		}

		/// <summary>
		/// Creates and parents a new GameObject. Unlike AddChild, a null argument falls back to
		/// zero position, identity rotation and unit scale instead of leaving the value as it is.
		/// </summary>
		public static Transform AddNewChild(this Transform trans, string name, Vector3? localPosition = default(Vector3?), Quaternion? localRotation = default(Quaternion?), Vector3? localScale = default(Vector3?))
		{
			Transform child = new GameObject(name).transform;

			if (localPosition == null)
				localPosition = Vector3.zero;

			if (localRotation == null)
				localRotation = Quaternion.identity;

			if (localScale == null)
				localScale = Vector3.one;

			// Assigning parent keeps the world pose, but the three assignments below then
			// overwrite the local values, so the child ends up with exactly the given local
			// values.
			child.parent = trans;
			child.localPosition = localPosition.Value;
			child.localRotation = localRotation.Value;
			child.localScale = localScale.Value;

			return child;
		}

		/// <summary>
		/// Applies only the supplied values. An omitted value keeps what the child has after
		/// reparenting, which preserves its world pose.
		/// </summary>
		public static void AddChild(this Transform trans, Transform child, Vector3? localPosition = default(Vector3?), Quaternion? localRotation = default(Quaternion?), Vector3? localScale = default(Vector3?))
		{
			child.parent = trans;

			if (localPosition.HasValue == true)
				child.localPosition = localPosition.Value;

			if (localRotation.HasValue == true)
				child.localRotation = localRotation.Value;

			if (localScale.HasValue == true)
				child.localScale = localScale.Value;
		}

		/// <summary>
		/// With resetTransformValues true, the child sits at the parent's origin with identity
		/// rotation and unit scale. With false, it keeps the world pose it had before being
		/// reparented.
		/// </summary>
		public static void AddChild(this Transform trans, Transform child, bool resetTransformValues)
		{
			child.parent = trans;

			if (resetTransformValues == true)
			{
				child.localPosition = Vector3.zero;
				child.localRotation = Quaternion.identity;
				child.localScale = Vector3.one;
			}
		}

		public static T GetOrAddComponent<T>(this Transform transform) where T : Component
		{
			return transform.gameObject.GetOrAddComponent<T>();
		}

		public static T GetOrAddComponent<T>(this Transform transform, out bool addedComponent) where T : Component
		{
			return transform.gameObject.GetOrAddComponent<T>(out addedComponent);
		}

		/// <summary>
		/// Uniform scale: 2 gives (2, 2, 2).
		/// </summary>
		public static Transform SetScale(this Transform trans, float scale)
		{
			trans.localScale = new Vector3(scale, scale, scale);
			return trans;
		}

		public static Transform SetScale(this Transform trans, Vector3 scale)
		{
			trans.localScale = scale;
			return trans;
		}

		public static Transform SetLocalPos(this Transform trans, Vector3 localPos)
		{
			trans.localPosition = localPos;
			return trans;
		}

		/// <summary>
		/// Builds a new vector from the current other two components. It has the same effect as
		/// SetLocalX but returns trans for chaining.
		/// </summary>
		public static Transform SetLocalPosX(this Transform trans, float x)
		{
			trans.localPosition = new Vector3(x, trans.localPosition.y, trans.localPosition.z);
			return trans;
		}

		public static Transform SetLocalPosY(this Transform trans, float y)
		{
			trans.localPosition = new Vector3(trans.localPosition.x, y, trans.localPosition.z);
			return trans;
		}

		public static Transform SetLocalPosZ(this Transform trans, float z)
		{
			trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, z);
			return trans;
		}

		public static Transform SetPos(this Transform trans, Vector3 pos)
		{
			trans.position = pos;
			return trans;
		}

		/// <summary>
		/// World-space counterparts of the local setters. Each one reads position for the untouched
		/// components, then assigns once.
		/// </summary>
		public static Transform SetPosX(this Transform trans, float x)
		{
			trans.position = new Vector3(x, trans.position.y, trans.position.z);
			return trans;
		}

		public static Transform SetPosY(this Transform trans, float y)
		{
			trans.position = new Vector3(trans.position.x, y, trans.position.z);
			return trans;
		}

		public static Transform SetPosZ(this Transform trans, float z)
		{
			trans.position = new Vector3(trans.position.x, trans.position.y, z);
			return trans;
		}

		#endregion
	}
}
