using UnityEngine;

/// <summary>
/// The pivot of the player's camera, on the player's actor. Holding a gun moves it to the gun
/// position (over the shoulder) and back again after a short delay; with a melee weapon it also
/// pulls back while riders are inside the actor's dynamic camera zone.
/// </summary>
public class PlayerCameraPivot : MonoBehaviour
{
	[Tooltip("Local position of the pivot while a melee weapon is held.")]
	[SerializeField] private Vector3 nonGunModeLocalPosition;
	[Tooltip("Local position of the pivot while a gun is held.")]
	[SerializeField] private Vector3 gunModeLocalPosition;
	[Tooltip("Seconds after a weapon change before the pivot starts to move.")]
	[SerializeField] private float changePositionDelay = 0.3f;
	[Tooltip("Metres per second the pivot moves toward its position and zoom.")]
	[SerializeField] private float moveSpeed = 4f;
	[Tooltip("The trigger zone that tells when riders are near.")]
	[SerializeField] private DynamicCameraZone dynamicCameraZone;
	[Tooltip("How far the pivot pulls back while riders are near.")]
	[SerializeField] private float dynamicZoomOutDistance = 2f;

	/// <summary>
	/// Set by the weapon selector: melee weapons let the camera pull back when riders are near,
	/// guns don't.
	/// </summary>
	[System.NonSerialized]
	public bool currentWeaponAllowsForDynamicZoom = true;

	private Vector3 basePosition;
	private Vector3 targetPosition;
	private float moveStartTime;
	private float currentZoomDistance;

	void Awake()
	{
		// Positions left unset mean the pivot stays where it was placed.
		if (nonGunModeLocalPosition == Vector3.zero && gunModeLocalPosition == Vector3.zero)
		{
			nonGunModeLocalPosition = transform.localPosition;
			gunModeLocalPosition = transform.localPosition;
		}
		basePosition = transform.localPosition;
		targetPosition = nonGunModeLocalPosition;
	}

	public void ChangePositionDelayToGunMode()
	{
		targetPosition = gunModeLocalPosition;
		moveStartTime = Time.time + changePositionDelay;
	}

	public void ChangePositionDelayToNonGunMode()
	{
		targetPosition = nonGunModeLocalPosition;
		moveStartTime = Time.time + changePositionDelay;
	}

	void LateUpdate()
	{
		float step = moveSpeed * Time.deltaTime;
		if (Time.time >= moveStartTime)
		{
			basePosition = Vector3.MoveTowards(basePosition, targetPosition, step);
		}

		bool ridersNear = dynamicCameraZone != null && dynamicCameraZone.AreRidersNear;
		float targetZoomDistance = currentWeaponAllowsForDynamicZoom && ridersNear ? dynamicZoomOutDistance : 0f;
		currentZoomDistance = Mathf.MoveTowards(currentZoomDistance, targetZoomDistance, step);

		transform.localPosition = basePosition + transform.localRotation * Vector3.back * currentZoomDistance;
	}
}
