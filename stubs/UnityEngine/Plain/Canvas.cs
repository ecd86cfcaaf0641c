// Stand-in for the Unity engine: uGUI canvas components (values are kept; nothing is drawn).
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
	}

	public sealed class CanvasGroup : Behaviour
	{
		private float m_Alpha = 1f;
		private bool m_Interactable = true;
		private bool m_BlocksRaycasts = true;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
	}

	/// <summary>The drawn alpha of a UI graphic, which Graphic.CrossFadeAlpha sets.</summary>
	public sealed class CanvasRenderer : Component
	{
		[NotCopied] private float m_Alpha = 1f;

		public float GetAlpha()
		{
			return m_Alpha;
		}

		public void SetAlpha(float alpha)
		{
			m_Alpha = alpha;
		}
	}
}
