/*
 * Drives a widget's show, idle and hide transitions through a Unity Animator and turns the
 * GameObject on and off around them. GoToState records the requested state. It then plays the
 * matching serialized animator state through PlayAnimation, or it schedules itself to run later
 * through MonoBehaviourProxy when a delay is given. Each frame, Update reads the playing state's
 * tag. When a Show-tagged clip passes its end it moves to Idle, and when a Hide-tagged clip passes
 * its end it deactivates the object. OnDisable rewinds the animator and restores alpha,
 * translation, scale and rotation so the next activation starts from defaults.
 */
using UnityEngine;
using SGF;
using BradaNo.Tools;

public class GUIAnimator : MonoBehaviour {
	// nested types

	public enum State { None, Show, Idle, Hide }

	// private member data

	[SerializeField]
	private AnimatorStateReference showAnimation;

	/// <summary>
	/// Played instead of showAnimation when GoToState is called with forward set to false;
	/// hideReverseAnimation works the same way for Hide.
	/// </summary>
	[SerializeField]
	private AnimatorStateReference showReverseAnimation;

	[SerializeField]
	private AnimatorStateReference idleAnimation;

	[SerializeField]
	private AnimatorStateReference hideAnimation;

	[SerializeField]
	private AnimatorStateReference hideReverseAnimation;

	/// <summary>
	/// Assigned to the Animator in OnValidate, so changing it in the inspector rebinds the
	/// controller.
	/// </summary>
	[SerializeField]
	private RuntimeAnimatorController animController;

	private Animator animator;
	private UIWidget widget;
	private GUIRelativeTranslation relativeTranslation;
	/// <summary>
	/// Holds the pending delayed GoToState call so that CancelPendingAnimations can stop it before
	/// it fires.
	/// </summary>
	private Coroutine currentCoroutine;
	/// <summary>
	/// Set by HideImmediateAnim and consumed on the next LateUpdate, which defers an instant hide
	/// to the end of the frame.
	/// </summary>
	private bool doHideImmediate = false;

	// private static shared member data

	private static int NoneAnimHash = Animator.StringToHash("None");
	/// <summary>
	/// These hashes are compared with AnimatorStateInfo.tagHash in Update, so the show and hide
	/// states in the controller must carry these exact tags.
	/// </summary>
	private static int ShowTagHash = Animator.StringToHash("Show");
	private static int HideTagHash = Animator.StringToHash("Hide");

	// private helper properties (with private backers)

	private Animator Animator {
		get {
			if (animator == null) {
				// Fetches the component or adds one, then caches it in the backing field; the
				// Widget and RelativeTranslation getters follow the same pattern.
				animator = this.GetOrAddComponent<Animator>();
			}

			return animator;
		}
	}

	private UIWidget Widget {
		get {
			if (widget == null) {
				widget = this.GetOrAddComponent<UIWidget>();
			}

			return widget;
		}
	}

	private GUIRelativeTranslation RelativeTranslation {
		get {
			if (relativeTranslation == null) {
				relativeTranslation = this.GetOrAddComponent<GUIRelativeTranslation>();
			}

			return relativeTranslation;
		}
	}

	// Unity's message methods

	private void OnValidate() {
		this.Animator.runtimeAnimatorController = animController;
		// Unscaled time keeps these animations advancing while Time.timeScale is zero.
		this.Animator.updateMode = AnimatorUpdateMode.UnscaledTime;

		this.Widget.enabled = true;
		this.Widget.width = 2;
		this.Widget.height = 2;

		this.RelativeTranslation.enabled = true;
	}

	private void Reset() {
		OnValidate();
	}

	private void Update() {
		AnimatorStateInfo currentStateInfo = this.Animator.GetCurrentAnimatorStateInfo(0);
		// A tag hash of zero is treated as no animation in progress, so neither the invalidation
		// nor the completion checks run.
		if (currentStateInfo.tagHash == 0) {
			return;
		}

		// Refreshes the widget and its children every frame of a tagged animation so that animated
		// values are redrawn.
		this.Widget.Invalidate(true);

		// this needs to be checked in Update instead of LateUpdate because the animations complete in LateUpdate
		if (currentStateInfo.normalizedTime > 1.0f) {
			// A normalizedTime above 1 means the clip has played past one full length.
			if (currentStateInfo.tagHash == ShowTagHash) {
				GoToState(State.Idle);
			}
			else if (currentStateInfo.tagHash == HideTagHash) {
				// Deactivating the object triggers OnDisable, which resets the animated
				// properties.
				gameObject.SetActive(false);
			}
		}
	}

	private void LateUpdate() {
		if (doHideImmediate) {
			// The flag is cleared first; GoToState clears it again through
			// CancelPendingAnimations.
			doHideImmediate = false;

			GoToState(State.Hide, immediate: true);
		}
	}

	private void OnDisable() {
		// Jumps to the None state at time zero, and the epsilon-sized updates apply that pose now
		// instead of on the next frame.
		this.Animator.Play(NoneAnimHash, 0, 0.0f);
		this.Animator.Update(float.Epsilon);
		this.Animator.Update(float.Epsilon);

		this.Widget.alpha = 1.0f;

		this.RelativeTranslation.translationFactor = Vector3.zero;

		this.transform.localScale = Vector3.one;
		this.transform.localRotation = Quaternion.identity;
	}

	// public member data

	public State CurrentState { get; private set; }

	// public member methods

	public void GoToState(State newState, bool forward = true, bool immediate = false, float delay = 0.0f) {
		// A repeated request for the current state is ignored unless immediate is set, so an
		// immediate call can re-apply the same state.
		if (CurrentState == newState && !immediate) {
			return;
		}

		// Any earlier delayed request is cancelled first, so the newest call wins; for example,
		// Hide with a delay of 1 followed by an immediate Show leaves the object shown.
		CancelPendingAnimations();

		if (delay > 0.0f) {
			// The deferred call re-enters with a delay of zero, and CurrentState stays unchanged
			// until it actually runs.
			currentCoroutine = MonoBehaviourProxy.ExecuteAfterDelay(delay: delay, action: () => { GoToState(newState, forward: forward, immediate: immediate, delay: 0.0f); });
		}
		else {
			CurrentState = newState;

			AnimatorStateReference animationToPlay;
			switch (newState) {
				case State.None:
					return;
				case State.Show:
					if (immediate) {
						// An immediate Show only activates the object and plays no animation.
						gameObject.SetActive(true);

						return;
					}

					animationToPlay = forward ? showAnimation : showReverseAnimation;
					break;
				case State.Idle:
					animationToPlay = idleAnimation;
					break;
				case State.Hide:
					if (immediate) {
						// An immediate Hide deactivates at once, and OnDisable restores the
						// defaults.
						gameObject.SetActive(false);

						return;
					}

					animationToPlay = forward ? hideAnimation : hideReverseAnimation;
					break;
				default:
					Debuger.LogError(string.Format("Unimplemented {0}: {1}", newState.GetType(), newState));
					return;
			}

			PlayAnimation(animationToPlay);
		}
	}

	public void CancelPendingAnimations() {
		doHideImmediate = false;

		if (currentCoroutine != null) {
			// The coroutine is stopped both through the proxy and on this component.
			MonoBehaviourProxy.HaltCoroutine(currentCoroutine);

			StopCoroutine(currentCoroutine);
			currentCoroutine = null;
		}
	}

	public void PlayAnimation(AnimatorStateReference animatorStateReference) {
		gameObject.SetActive(true);

		// With an empty or null state name nothing is played, but the object is still activated
		// and the animator is still stepped.
		if (animatorStateReference.name != null && animatorStateReference.name != string.Empty) {
			// Playing by hash at normalized time zero restarts the state even when it is already
			// current.
			Animator.Play(animatorStateReference.nameHash, 0, 0.0f);
			Animator.Play(animatorStateReference.name);
		}

		// Steps the animator by a negligible amount so the first frame of the new state is applied
		// immediately.
		Animator.Update(float.Epsilon);

		this.Widget.Invalidate(true);
	}

	// private member methods

	private void HideImmediateAnim() {
		// Deferred to LateUpdate rather than hiding during the caller's frame.
		doHideImmediate = true;
	}
}
