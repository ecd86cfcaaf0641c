using UnityEngine;

/// <summary>
/// The indicator that floats over a participant's head: an allegiance arrow, a boss mark, a mission
/// target, and so on. Which texture wins is up to the Participant, by TexturePriority; this shows the
/// texture it is given, follows the participant, faces the player's camera and can spin or grow with
/// distance so it stays readable far away.
/// </summary>
public class MultiIndicator : MonoBehaviour
{
	public enum TexturePriority
	{
		NONE,
		CHARACTER_BASED,
		BOSS,
		ALLEGIANCE_BASED,
		MISSION_BASED,
		WEAPON_BASED
	}

	[Tooltip("The texture shown over riders on the player's team.")]
	public Texture2D defaultAllyTexture;
	[SerializeField]
	[Tooltip("The renderer that shows the indicator's texture.")]
	private Renderer indicatorRenderer;
	[SerializeField]
	[Tooltip("How fast a spinning indicator turns, in degrees per second.")]
	private float spinDegreesPerSecond = 180f;
	[SerializeField]
	[Tooltip("An indicator that scales with distance grows by this much per unit away from the camera, beyond the first.")]
	private float scalePerUnitOfDistance = 0.02f;

	private Transform transformToFollow;
	private float verticalOffset;
	private bool scaleWithDistanceFromCamera;
	private bool spin;
	private float spinAngle;
	private Vector3 initialScale = Vector3.one;

	public RRPlayer AssociatedPlayer { get; private set; }
	public TexturePriority CurrentTexturePriority { get; private set; }
	public Texture2D CurrentTexture { get; private set; }
	public bool IsVisible { get; private set; }
	public bool IsIndicatorInitialized { get; private set; }

	/// <summary>
	/// Starts blank and hidden. The player is the one this indicator belongs to, or null for AI.
	/// </summary>
	public void RRInitialize(RRPlayer associatedPlayer)
	{
		AssociatedPlayer = associatedPlayer;
		if (!IsIndicatorInitialized) { initialScale = transform.localScale; }
		CurrentTexturePriority = TexturePriority.NONE;
		CurrentTexture = null;
		spinAngle = 0f;
		SetVisible(false);
		IsIndicatorInitialized = true;
	}

	/// <summary>
	/// Pooled indicators are reused, so everything set on this one is cleared.
	/// </summary>
	public void RRTeardown()
	{
		transformToFollow = null;
		AssociatedPlayer = null;
		CurrentTexturePriority = TexturePriority.NONE;
		CurrentTexture = null;
		transform.localScale = initialScale;
		SetVisible(false);
		IsIndicatorInitialized = false;
	}

	public void SetTransformToFollow(Transform followThis, float heightAbove)
	{
		transformToFollow = followThis;
		verticalOffset = heightAbove;
	}

	public void SetIndicatorTexture(Texture2D newTexture, TexturePriority newPriority, bool scaleWithDistance, bool spinIndicator)
	{
		CurrentTexture = newTexture;
		CurrentTexturePriority = newPriority;
		scaleWithDistanceFromCamera = scaleWithDistance;
		spin = spinIndicator;
		if (indicatorRenderer != null) { indicatorRenderer.material.SetTexture("_MainTex", newTexture); }
		SetVisible(newTexture != null);
	}

	public void SetVisible(bool visible)
	{
		IsVisible = visible;
		if (indicatorRenderer != null) { indicatorRenderer.enabled = visible; }
	}

	private void LateUpdate()
	{
		if (transformToFollow == null) { return; }
		transform.position = transformToFollow.position + Vector3.up * verticalOffset;

		RRPlayer viewer = GameMode.Current != null ? GameMode.Current.Player : null;
		Transform cameraTransform = viewer != null && viewer.rrCamera != null ? viewer.rrCamera.transform : null;
		if (cameraTransform == null) { return; }

		Vector3 fromCamera = transform.position - cameraTransform.position;
		if (fromCamera != Vector3.zero) { transform.rotation = Quaternion.LookRotation(fromCamera); }
		if (spin)
		{
			spinAngle = (spinAngle + spinDegreesPerSecond * Time.deltaTime) % 360f;
			transform.rotation = transform.rotation * Quaternion.AngleAxis(spinAngle, Vector3.up);
		}
		transform.localScale = scaleWithDistanceFromCamera ? initialScale * Mathf.Max(1f, fromCamera.magnitude * scalePerUnitOfDistance) : initialScale;
	}
}
