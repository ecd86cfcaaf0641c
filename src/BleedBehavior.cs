using UnityEngine;

/// <summary>
/// The full screen damage flash of a camera rig (RRCamera.BleedBehavior): a red overlay that
/// shows at once when the player is hurt and fades out, on unscaled time.
/// </summary>
public class BleedBehavior : MonoBehaviour
{
	[Tooltip("The overlay that flashes.")]
	[SerializeField] private CanvasGroup overlay;
	[Tooltip("Overlay alpha at the moment of the hit.")]
	[SerializeField, Range(0f, 1f)] private float flashAlpha = 0.6f;
	[Tooltip("Seconds the flash takes to fade out.")]
	[SerializeField] private float fadeDuration = 0.5f;

	void Awake()
	{
		if (overlay != null)
		{
			overlay.alpha = 0f;
		}
	}

	public void DoFullScreenDamageEffect()
	{
		if (overlay != null)
		{
			overlay.alpha = flashAlpha;
		}
	}

	void Update()
	{
		if (overlay != null && overlay.alpha > 0f)
		{
			float fadePerSecond = fadeDuration > 0f ? flashAlpha / fadeDuration : float.MaxValue;
			overlay.alpha = Mathf.MoveTowards(overlay.alpha, 0f, fadePerSecond * Time.unscaledDeltaTime);
		}
	}
}
