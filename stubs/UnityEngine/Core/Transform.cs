// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, local and world position, rotation and scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	/// <summary>
	/// Keeps the local position, rotation and scale; world values are composed up the parent chain
	/// (p_world = parent.rotation * (parent.scale * p_local) + parent.position, level by level).
	/// Enumerating it yields the children.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		private Vector3 m_LocalPosition = Vector3.zero;
		private Quaternion m_LocalRotation = Quaternion.identity;
		private Vector3 m_LocalScale = Vector3.one;
		[NotCopied] internal Transform m_Parent;
		[NotCopied] internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform()
		{
		}

		// ---- local ----

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		// ---- world ----

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get
			{
				Quaternion result = m_LocalRotation;
				for (Transform t = m_Parent; t != null; t = t.m_Parent)
				{
					result = t.m_LocalRotation * result;
				}
				return result;
			}
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>The product of the scales up the chain (exact when the rotations keep the axes).</summary>
		public Vector3 lossyScale
		{
			get
			{
				Vector3 result = m_LocalScale;
				for (Transform t = m_Parent; t != null; t = t.m_Parent)
				{
					result = Vector3.Scale(t.m_LocalScale, result);
				}
				return result;
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		// ---- conversions ----

		public Vector3 TransformPoint(Vector3 position)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				position = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, position) + t.m_LocalPosition;
			}
			return position;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			if (m_Parent != null)
			{
				position = m_Parent.InverseTransformPoint(position);
			}
			return DivideByScale(Quaternion.Inverse(m_LocalRotation) * (position - m_LocalPosition), m_LocalScale);
		}

		public Vector3 TransformVector(Vector3 vector)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				vector = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, vector);
			}
			return vector;
		}

		public Vector3 InverseTransformVector(Vector3 vector)
		{
			if (m_Parent != null)
			{
				vector = m_Parent.InverseTransformVector(vector);
			}
			return DivideByScale(Quaternion.Inverse(m_LocalRotation) * vector, m_LocalScale);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		private static Vector3 DivideByScale(Vector3 v, Vector3 scale)
		{
			return new Vector3(scale.x != 0f ? v.x / scale.x : 0f, scale.y != 0f ? v.y / scale.y : 0f, scale.z != 0f ? v.z / scale.z : 0f);
		}

		// ---- movement ----

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion eulerRotation = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				m_LocalRotation = m_LocalRotation * eulerRotation;
			}
			else
			{
				Quaternion world = rotation;
				rotation = world * (Quaternion.Inverse(world) * eulerRotation * world);
			}
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Vector3 worldAxis = relativeTo == Space.Self ? TransformDirection(axis) : axis;
			rotation = Quaternion.AngleAxis(angle, worldAxis.normalized) * rotation;
		}

		public void LookAt(Transform target)
		{
			if (target != null)
			{
				LookAt(target.position, Vector3.up);
			}
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			// Unlike Unity, this stub logs no warning when the parent of a RectTransform is set
			// through this property. Here it always goes to SetParent with worldPositionStays
			// true.
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount { get { return m_Children.Count; } }

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		/// <summary>Moves this under parent (null: to the top); with worldPositionStays the world pose is kept.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (!IsAlive(parent))
			{
				parent = null;
			}
			if (parent == m_Parent)
			{
				return;
			}
			if (parent != null && parent.IsChildOf(this))
			{
				Debug.LogError("Cannot parent " + name + " under its own child " + parent.name + ".");
				return;
			}
			GameObject go = m_GameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				m_LocalScale = parent == null ? worldScale : DivideByScale(worldScale, parent.lossyScale);
			}
			if (parent != null && go.m_KeptOnLoad != parent.m_GameObject.m_KeptOnLoad)
			{
				go.SetKeptOnLoad(parent.m_GameObject.m_KeptOnLoad);
			}
			if (wasActive != go.activeInHierarchy)
			{
				Engine.RefreshActivation(go);
			}
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return m_Children[index];
		}

		/// <summary>The child at that path of child names ("a/b"), inactive ones included; null if none.</summary>
		public Transform Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		/// <summary>Legacy name of Find.</summary>
		public Transform FindChild(string name)
		{
			return Find(name);
		}

		/// <summary>True when this is parent or below it.</summary>
		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		public int GetSiblingIndex()
		{
			if (m_Parent != null)
			{
				return m_Parent.m_Children.IndexOf(this);
			}
			int index = 0;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.m_Transform == this)
				{
					return index;
				}
				if (go.m_Transform.m_Parent == null)
				{
					index++;
				}
			}
			return 0;
		}

		/// <summary>Moves this among its parent's children (top-level objects keep their order).</summary>
		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null)
			{
				return;
			}
			List<Transform> siblings = m_Parent.m_Children;
			siblings.Remove(this);
			siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			// This loop runs over a copy of the child list taken when it starts, so children
			// added, removed or reordered during a foreach are not seen. Unity's enumerator
			// instead reads the live children by index at each step.
			return m_Children.ToArray().GetEnumerator();
		}

		/// <summary>Swaps a GameObject's Transform for a RectTransform with the same place in the hierarchy.</summary>
		internal static void ReplaceWithRectTransform(GameObject go)
		{
			Transform old = go.m_Transform;
			RectTransform rect = new RectTransform();
			rect.m_GameObject = go;
			rect.m_LocalPosition = old.m_LocalPosition;
			rect.m_LocalRotation = old.m_LocalRotation;
			rect.m_LocalScale = old.m_LocalScale;
			rect.m_Awoken = old.m_Awoken;
			rect.m_Running = old.m_Running;
			rect.m_Started = old.m_Started;
			rect.m_Parent = old.m_Parent;
			if (old.m_Parent != null)
			{
				List<Transform> siblings = old.m_Parent.m_Children;
				siblings[siblings.IndexOf(old)] = rect;
			}
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = rect;
				rect.m_Children.Add(child);
			}
			old.m_Children.Clear();
			old.m_Parent = null;
			go.m_Components[go.m_Components.IndexOf(old)] = rect;
			go.m_Transform = rect;
			old.m_Destroyed = true;
		}
	}

	/// <summary>A Transform for UI; the anchored position is the local position (anchors at the parent's pivot).</summary>
	public sealed class RectTransform : Transform
	{
		internal RectTransform()
		{
		}

		public Vector2 anchoredPosition
		{
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector3 anchoredPosition3D
		{
			get { return localPosition; }
			set { localPosition = value; }
		}
	}

	public class UnityException : Exception
	{
		public UnityException()
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}
}
