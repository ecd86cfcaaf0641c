using UnityEngine;

/// <summary>
/// A camera rig of the scene. The rig the game mode picks for the mission follows the player's
/// camera location (on the player's camera pivot), pulls back for the tank boss and for a moment
/// after the player kicks someone, and carries the player's screen effects: shake, colour
/// correction and the damage bleed. The Unity camera usually sits on a child of the rig.
/// </summary>
public class RRCamera : MonoBehaviour
{
	/// <summary>
	/// Camera groups; a scene's mission groups name the group of cameras they are seen through.
	/// </summary>
	public enum Group
	{
		A,
		B,
		C,
		D
	}

	[Tooltip("The Unity camera of this rig. Found on the rig or its children when left empty.")]
	[SerializeField] private Camera rigCamera;
	[Tooltip("Shakes the camera on hits. Found on the rig or its children when left empty.")]
	[SerializeField] private CameraShakeScriptNoCoroutines cameraShake;
	[Tooltip("Colour correction effect, desaturated when the player's health is low.")]
	[SerializeField] private ColorCorrectionCurves colorCorrection;
	[Tooltip("Full screen flash shown when the player takes damage.")]
	[SerializeField] private BleedBehavior bleedBehavior;
	[Tooltip("How far the camera pulls back while the tank boss zoom is on.")]
	[SerializeField] private float tankBossZoomOutDistance = 6f;
	[Tooltip("How far the camera pulls back after the player kicks another rider.")]
	[SerializeField] private float kickZoomOutDistance = 2.5f;
	[Tooltip("Seconds the camera stays pulled back after a kick.")]
	[SerializeField] private float kickZoomOutDuration = 1f;
	[Tooltip("Metres per second the camera moves toward its zoom distance.")]
	[SerializeField] private float zoomSpeed = 6f;

	/// <summary>
	/// Set while the tank boss fights the player, so the camera pulls back to show it.
	/// </summary>
	[System.NonSerialized]
	public bool tankBossZoomON;

	private float kickZoomOutEndTime = float.MinValue;
	private float currentZoomDistance;

	public Camera Camera
	{
		get
		{
			if (rigCamera == null)
			{
				rigCamera = GetComponentInChildren<Camera>(true);
			}
			return rigCamera;
		}
	}

	public Camera camera
	{
		get { return Camera; }
	}

	public CameraShakeScriptNoCoroutines CameraShake
	{
		get
		{
			if (cameraShake == null)
			{
				cameraShake = GetComponentInChildren<CameraShakeScriptNoCoroutines>(true);
			}
			return cameraShake;
		}
	}

	public ColorCorrectionCurves ColorCorrection
	{
		get
		{
			if (colorCorrection == null && Camera != null)
			{
				colorCorrection = Camera.GetComponent<ColorCorrectionCurves>();
			}
			return colorCorrection;
		}
	}

	public BleedBehavior BleedBehavior
	{
		get { return bleedBehavior; }
	}

	/// <summary>
	/// Pulls the camera back for a moment so the kicked rider stays in view.
	/// </summary>
	public void StartCameraDynamicZoomoutBecauseWeKickedSomeone(Transform kickedBike)
	{
		kickZoomOutEndTime = Time.time + kickZoomOutDuration;
	}

	void LateUpdate()
	{
		float targetZoomDistance = 0f;
		if (tankBossZoomON)
		{
			targetZoomDistance += tankBossZoomOutDistance;
		}
		if (Time.time < kickZoomOutEndTime)
		{
			targetZoomDistance += kickZoomOutDistance;
		}
		currentZoomDistance = Mathf.MoveTowards(currentZoomDistance, targetZoomDistance, zoomSpeed * Time.deltaTime);

		Transform followTarget = FollowTarget();
		if (followTarget == null)
		{
			return;
		}

		transform.rotation = followTarget.rotation;
		transform.position = followTarget.position - transform.forward * currentZoomDistance;

		// A shake on the rig itself rides on top of the follow; one on a child moves the child.
		CameraShakeScriptNoCoroutines shake = CameraShake;
		if (shake != null && shake.transform == transform)
		{
			transform.position += transform.rotation * shake.CurrentOffset;
		}
	}

	/// <summary>
	/// The camera location of the player seen through this rig, or null when no player is.
	/// </summary>
	private Transform FollowTarget()
	{
		if (GameMode.Current == null)
		{
			return null;
		}
		RRPlayer player = GameMode.Current.Player;
		if (player == null || player.rrCamera != this || player.actor == null || player.actor.UnchangingElements == null)
		{
			return null;
		}
		return player.actor.UnchangingElements.cameraLocation;
	}
}
