// Stand-in for the Unity engine: Camera (settings are kept; points are projected with the camera's pose, field of view and screen size).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		VertexLit = 0,
		Forward = 1,
		DeferredLighting = 2,
		DeferredShading = 3
	}

	public sealed class Camera : Behaviour
	{
		private static readonly List<Camera> s_Enabled = new List<Camera>();

		private float m_FieldOfView = 60f;
		private float m_NearClipPlane = 0.3f;
		private float m_FarClipPlane = 1000f;
		private float m_OrthographicSize = 5f;
		private float m_Aspect = -1f;
		private int m_CullingMask = -1;
		private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		private RenderingPath m_RenderingPath = RenderingPath.UsePlayerSettings;
		private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

		/// <summary>The first enabled camera whose object is tagged MainCamera, or null.</summary>
		public static Camera main
		{
			get
			{
				s_Enabled.RemoveAll(c => c == null);
				foreach (Camera camera in s_Enabled)
				{
					if (camera.gameObject.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		private void OnEnable()
		{
			if (!s_Enabled.Contains(this))
			{
				s_Enabled.Add(this);
			}
		}

		private void OnDisable()
		{
			s_Enabled.Remove(this);
		}

		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }

		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }

		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }

		public bool orthographic { get; set; }

		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

		/// <summary>Width over height: the pixel size's ratio until a value is set.</summary>
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / Mathf.Max(1, pixelHeight); }
			set { m_Aspect = value; }
		}

		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }

		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }

		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }

		public RenderingPath renderingPath { get { return m_RenderingPath; } set { m_RenderingPath = value; } }

		public RenderTexture targetTexture { get; set; }

		public int pixelWidth { get { return targetTexture != null ? targetTexture.texWidth : Screen.width; } }

		public int pixelHeight { get { return targetTexture != null ? targetTexture.texHeight : Screen.height; } }

		/// <summary>Nothing is rendered, so the replacement shader is only kept.</summary>
		public void SetReplacementShader(Shader shader, string replacementTag)
		{
			replacementShader = shader;
		}

		private Shader replacementShader;

		/// <summary>Viewport x and y run 0..1 across the view; z is the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = t.InverseTransformDirection(position - t.position);
			float halfHeight;
			if (orthographic)
			{
				halfHeight = m_OrthographicSize;
			}
			else
			{
				halfHeight = local.z * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			}
			float halfWidth = halfHeight * aspect;
			return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			// This stub divides by the whole pixel size, so the view always fills the screen or
			// target texture. Unity measures from the camera's pixel rect instead: it subtracts
			// that rect's corner and divides by its size, which gives a different result when the
			// camera's viewport rect is not the full view.
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Vector3 viewport = ScreenToViewportPoint(position);
			float vx = (viewport.x - 0.5f) * 2f;
			float vy = (viewport.y - 0.5f) * 2f;
			if (orthographic)
			{
				Vector3 offset = new Vector3(vx * m_OrthographicSize * aspect, vy * m_OrthographicSize, m_NearClipPlane);
				return new Ray(t.position + t.TransformDirection(offset), t.forward);
			}
			float tanHalf = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 direction = t.TransformDirection(new Vector3(vx * tanHalf * aspect, vy * tanHalf, 1f));
			// This stub starts a perspective ray at the camera's position, while Unity starts it
			// on the near clip plane. Both point the ray through the same pixel.
			return new Ray(t.position, direction.normalized);
		}
	}
}
