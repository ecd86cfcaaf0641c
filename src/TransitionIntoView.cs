/*
 * Eases a camera, or this object, from its current pose to a target transform's position and
 * rotation, blending toward the target's live pose each frame through a tweened progress running
 * from 0 to 1.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Moves the garage camera to a target's position and rotation (each garage tab has its own view).
/// </summary>
public class TransitionIntoView : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The camera moved; this object when empty")]
	private Transform cameraTransform;

	[Tooltip("Where the next Transition takes the camera")]
	public Transform cameraMove_TargetTransform;

	private Tweener transition;

	public void Transition(float duration)
	{
		if (cameraMove_TargetTransform == null)
		{
			return;
		}
		Transform moved = cameraTransform != null ? cameraTransform : transform;
		Transform target = cameraMove_TargetTransform;
		Vector3 startPosition = moved.position;
		Quaternion startRotation = moved.rotation;

		// A running move is killed first so that two tweens don't fight over the pose, and the new
		// one starts wherever the old one stopped.
		if (transition != null)
		{
			transition.Kill();
		}
		float progress = 0f;
		transition = DOTween.To(() => progress, value =>
			{
				progress = value;
				moved.position = Vector3.Lerp(startPosition, target.position, value);
				moved.rotation = Quaternion.Lerp(startRotation, target.rotation, value);
			}, 1f, duration)
			.SetEase(Ease.InOutQuad)
			.OnComplete(() => transition = null);
	}
}
