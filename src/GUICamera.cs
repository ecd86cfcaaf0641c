/*
 * Wraps the GUI camera component in an initialize/teardown pair guarded by IsRRInitialized, and
 * OnDestroy runs teardown. RRInitialize resets the blur state and blur factor and enables the
 * camera. RRTeardown disables the camera and calls the freeze and blur disabling helpers. A
 * repeated call in the same direction returns true without doing anything.
 */
using UnityEngine;
using BradaNo.Tools;

public class GUICamera : MonoBehaviour {
	// nested types

	public enum State { Unblurred, Blurred, Frozen }

	// private member data

	[SerializeField]
	private Camera cachedCamera;

	private Camera blurCamera;

	// public properties (with private backers)

	public bool IsRRInitialized { get; private set; }

	// public member methods

	public bool RRInitialize() {
		// Returns early, so a second call does not reset CurrentState or CurrentBlurFactor.
		if (IsRRInitialized) {
			return true;
		}

		CurrentState = State.Unblurred;
		CurrentBlurFactor = 0.0f;

		this.Camera.enabled = true;

		IsRRInitialized = true;

		return true;
	}

	public bool RRTeardown() {
		if (!IsRRInitialized) {
			return true;
		}

		this.Camera.enabled = false;
		DisableFreezing();
		DisableBlurring();

		IsRRInitialized = false;

		return true;
	}

	// unity's message methods

	private void OnDestroy() {
		RRTeardown();
	}

	// public properties (with private backers)

	public State CurrentState { get; private set; }

	public float CurrentBlurFactor { get; private set; }

	public Camera Camera {
		get {
			// Falls back to GetComponent when the serialized reference is unset, then caches the
			// result.
			if (cachedCamera == null) {
				cachedCamera = GetComponent<Camera>();
			}

			return cachedCamera;
		}
	}

	// public member methods

	public void StartBlurringGameView(float duration = 1.0f, float blurFactor = 1, bool callingFromInspector = false) {
	}

	public void FreezeBlurredImage() {
	}

	public void UnfreezeBlurredImage( float duration = 0.7f ) {
	}

	public void StopBlurringGameView( float duration = 1.0f ) {
	}

	// private member methods

	private void DisableFreezing() {
	}

	private void DisableBlurring() {
	}

	private bool FindBlurCamera() {
		// The camera is looked up only while none is cached. It prefers RRCameraManager's current
		// camera and otherwise uses the current GameMode player's rrCamera camera.
		if (blurCamera == null) {
			if (RRCameraManager.CurrentCamera.Camera != null) {
				blurCamera = RRCameraManager.CurrentCamera.Camera;
			}
			else if (GameMode.Current != null && GameMode.Current.Player != null && GameMode.Current.Player.rrCamera.camera != null) {
				blurCamera = GameMode.Current.Player.rrCamera.camera;
			}
		}

		return blurCamera == null;
	}
}
