// Stand-in for the Unity engine: UnityEngine.UI graphics, text, images and buttons (values are kept; nothing is drawn).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>A drawn UI element: keeps its colour; its drawn alpha lives on the object's CanvasRenderer.</summary>
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		private Color m_Color = Color.white;

		public Color color { get { return m_Color; } set { m_Color = value; } }

		/// <summary>The object's transform, when it is a RectTransform.</summary>
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		/// <summary>The object's CanvasRenderer (AddComponent adds one with the graphic; made here if it was removed).</summary>
		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer renderer = GetComponent<CanvasRenderer>();
				if (renderer == null)
				{
					renderer = gameObject.AddComponent<CanvasRenderer>();
				}
				return renderer;
			}
		}

		/// <summary>Nothing is animated: the CanvasRenderer takes the target alpha at once.</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.SetAlpha(alpha);
		}

		/// <summary>Placeholder art has no pixel size, so the rect is left as it is.</summary>
		public void SetNativeSize()
		{
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		private float m_FillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class RawImage : MaskableGraphic
	{
	}

	public class Text : MaskableGraphic
	{
		private string m_Text = string.Empty;

		public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }

		public Font font { get; set; }
	}

	public class Shadow : UIBehaviour
	{
	}

	public class Outline : Shadow
	{
	}

	public class Selectable : UIBehaviour
	{
	}

	/// <summary>A button; the host or a test clicks it by invoking onClick.</summary>
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class CanvasScaler : UIBehaviour
	{
	}
}
