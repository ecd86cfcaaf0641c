// Stand-in for the Unity engine: rigid bodies, colliders and physics queries (values are kept and nothing is simulated; OverlapSphere, CheckSphere, Raycast and RaycastAll answer from the enabled colliders' world boxes, the other casts find nothing).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
		Extrapolate = 2
	}

	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	/// <summary>Keeps its values. Forces change the velocity as one physics step would; nothing moves the body.</summary>
	public class Rigidbody : Component
	{
		private float m_Mass = 1f;
		private float m_AngularDrag = 0.05f;
		private bool m_UseGravity = true;
		private Vector3 m_InertiaTensor = Vector3.one;
		private Quaternion m_InertiaTensorRotation = Quaternion.identity;

		public Vector3 velocity { get; set; }

		public Vector3 angularVelocity { get; set; }

		public float mass { get { return m_Mass; } set { m_Mass = value; } }

		public float drag { get; set; }

		public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }

		public bool isKinematic { get; set; }

		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }

		public RigidbodyInterpolation interpolation { get; set; }

		public RigidbodyConstraints constraints { get; set; }

		public Vector3 centerOfMass { get; set; }

		public Vector3 inertiaTensor { get { return m_InertiaTensor; } set { m_InertiaTensor = value; } }

		public Quaternion inertiaTensorRotation { get { return m_InertiaTensorRotation; } set { m_InertiaTensorRotation = value; } }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MoveRotation(Quaternion rot)
		{
			// The rotation is set at once here, unlike Unity, where MoveRotation takes effect at
			// the next physics step.
			transform.rotation = rot;
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
			{
				return;
			}
			// The change is added at once and constraints are not applied, so a frozen axis still
			// gains velocity here, unlike Unity.
			velocity = velocity + VelocityChangeOf(force, mode);
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode)
		{
			AddForce(transform.TransformDirection(force), mode);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			// The position is ignored, so no torque results here, unlike Unity, which also applies
			// the torque of the force about the centre of mass.
			AddForce(force, ForceMode.Force);
		}

		/// <summary>A push away from the explosion that fades linearly to nothing at the radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 origin = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 offset = position - origin;
			float distance = offset.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
			{
				return;
			}
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			Vector3 direction = distance > 0f ? offset / distance : Vector3.up;
			AddForce(direction * (explosionForce * falloff), ForceMode.Force);
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic)
			{
				return;
			}
			angularVelocity = angularVelocity + VelocityChangeOf(torque, mode);
		}

		public void AddRelativeTorque(Vector3 torque, ForceMode mode)
		{
			AddTorque(transform.TransformDirection(torque), mode);
		}

		private Vector3 VelocityChangeOf(Vector3 amount, ForceMode mode)
		{
			float m = m_Mass > 0f ? m_Mass : 1f;
			switch (mode)
			{
				case ForceMode.Force:
					return amount * (Time.fixedDeltaTime / m);
				case ForceMode.Acceleration:
					return amount * Time.fixedDeltaTime;
				case ForceMode.Impulse:
					return amount / m;
				default:
					return amount;
			}
		}
	}

	/// <summary>A collider; bounds is the world box of its shape, enabled is kept.</summary>
	public class Collider : Component
	{
		private bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = WorldBounds();
			Vector3 min = b.center - b.extents;
			Vector3 max = b.center + b.extents;
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
		}

		/// <summary>The shape as a local box (centre and size), before the transform.</summary>
		internal virtual void LocalBox(out Vector3 center, out Vector3 size)
		{
			// A collider that does not override this, such as WheelCollider here, has a zero-size
			// box at its transform's position, so the queries treat it as a point.
			center = Vector3.zero;
			size = Vector3.zero;
		}

		private Bounds WorldBounds()
		{
			Vector3 center;
			Vector3 size;
			LocalBox(out center, out size);
			Transform t = transform;
			Vector3 half = size * 0.5f;
			Vector3 min = Vector3.zero;
			Vector3 max = Vector3.zero;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				Vector3 p = t.TransformPoint(center + corner);
				if (i == 0)
				{
					min = p;
					max = p;
				}
				else
				{
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class BoxCollider : Collider
	{
		private Vector3 m_Size = Vector3.one;

		public Vector3 center { get; set; }

		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			c = center;
			s = m_Size;
		}
	}

	public class SphereCollider : Collider
	{
		private float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			c = Vector3.zero;
			s = Vector3.one * (2f * m_Radius);
		}
	}

	public class CapsuleCollider : Collider
	{
		internal override void LocalBox(out Vector3 c, out Vector3 s)
		{
			// Unity's default capsule: radius 0.5, height 2, along Y.
			c = Vector3.zero;
			s = new Vector3(1f, 2f, 1f);
		}
	}

	public struct WheelFrictionCurve
	{
		public float stiffness { get; set; }
	}

	public struct WheelHit
	{
		public float forwardSlip { get; set; }
	}

	/// <summary>Keeps torques and friction; the wheel never touches ground and does not turn.</summary>
	public class WheelCollider : Collider
	{
		private WheelFrictionCurve m_SidewaysFriction = new WheelFrictionCurve { stiffness = 1f };

		public float motorTorque { get; set; }

		public float brakeTorque { get; set; }

		public float rpm { get { return 0f; } }

		public WheelFrictionCurve sidewaysFriction { get { return m_SidewaysFriction; } set { m_SidewaysFriction = value; } }

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = default(WheelHit);
			return false;
		}
	}

	/// <summary>What a collision message carries. The host or a test builds it when it sends OnCollision* messages.</summary>
	public class Collision
	{
		private GameObject m_GameObject;
		private Rigidbody m_Rigidbody;

		public Collision()
		{
		}

		/// <summary>The stand-in's own: the object that was hit and its rigid body (may be null).</summary>
		public Collision(GameObject gameObject, Rigidbody rigidbody)
		{
			m_GameObject = gameObject;
			m_Rigidbody = rigidbody;
		}

		public GameObject gameObject { get { return m_GameObject; } }

		public Rigidbody rigidbody { get { return m_Rigidbody; } }
	}

	public struct RaycastHit
	{
		private Vector3 m_Point;
		private Vector3 m_Normal;
		private float m_Distance;
		private Collider m_Collider;

		public Vector3 point { get { return m_Point; } set { m_Point = value; } }

		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }

		public float distance { get { return m_Distance; } set { m_Distance = value; } }

		public Collider collider { get { return m_Collider; } internal set { m_Collider = value; } }

		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.GetComponentInParent<Rigidbody>() : null; } }

		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	/// <summary>
	/// The queries answer from the world's colliders: those enabled, on active objects whose layer is
	/// in the mask, each taken as its world box (Collider.bounds); triggers count. A ray does not hit a
	/// box it starts inside. SphereCastAll and CapsuleCast find nothing.
	/// </summary>
	public class Physics
	{
		private const int AllLayers = -1;

		private static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hitInfo;
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		/// <summary>The nearest hit within the distance.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (RaycastHit hit in RaycastAll(ray, maxDistance, layerMask))
			{
				if (!found || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray, Mathf.Infinity, AllLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider collider in Colliders(layerMask))
			{
				RaycastHit hit;
				if (HitBox(ray, collider, maxDistance, out hit))
				{
					hits.Add(hit);
				}
			}
			return hits.ToArray();
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			return new RaycastHit[0];
		}

		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			return OverlapSphere(position, radius, layerMask).Length > 0;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return OverlapSphere(position, radius, AllLayers);
		}

		/// <summary>The colliders whose box comes within the radius of the position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider collider in Colliders(layerMask))
			{
				if ((collider.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
				{
					found.Add(collider);
				}
			}
			return found.ToArray();
		}

		/// <summary>The enabled colliders on active objects whose layer is in the mask.</summary>
		private static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
				{
					continue;
				}
				for (int i = 0; i < go.m_Components.Count; i++)
				{
					Collider collider = go.m_Components[i] as Collider;
					if (collider != null && !collider.m_Destroyed && collider.enabled)
					{
						yield return collider;
					}
				}
			}
		}

		/// <summary>Where the ray enters the collider's box within the distance (slab by slab), with the face's normal.</summary>
		private static bool HitBox(Ray ray, Collider collider, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			// Every shape is tested as its world box, so a ray meets a SphereCollider or
			// CapsuleCollider at a face of that box with an axis-aligned normal, unlike Unity,
			// which hits the shape's own surface.
			Bounds box = collider.bounds;
			if (box.Contains(ray.origin))
			{
				return false;
			}
			Vector3 min = box.min;
			Vector3 max = box.max;
			float enter = 0f;
			float exit = maxDistance;
			Vector3 normal = Vector3.zero;
			for (int axis = 0; axis < 3; axis++)
			{
				float origin = ray.origin[axis];
				float direction = ray.direction[axis];
				if (Mathf.Abs(direction) < 1e-8f)
				{
					if (origin < min[axis] || origin > max[axis])
					{
						return false;
					}
					continue;
				}
				float near = ((direction > 0f ? min[axis] : max[axis]) - origin) / direction;
				float far = ((direction > 0f ? max[axis] : min[axis]) - origin) / direction;
				if (near > enter)
				{
					enter = near;
					normal = Vector3.zero;
					normal[axis] = direction > 0f ? -1f : 1f;
				}
				exit = Mathf.Min(exit, far);
				if (enter > exit)
				{
					return false;
				}
			}
			hit.point = ray.GetPoint(enter);
			hit.normal = normal;
			hit.distance = enter;
			hit.collider = collider;
			return true;
		}
	}
}
