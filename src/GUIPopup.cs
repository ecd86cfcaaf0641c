using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every popup and menu. Showing fades the panel in on unscaled time and pushes one selection
/// layer in GUIInputManager; hiding pops that layer and fades the panel out, then deactivates the
/// popup and runs the hide callback. The show and hide completions arrive in a later Update, never
/// inside the request, so a subclass can lock a button right after ShowInternal and free it in
/// GUIPopupShowCompleted.
/// </summary>
public abstract class GUIPopup : MonoBehaviour
{
	private enum Transition
	{
		None,
		Showing,
		Hiding
	}

	[SerializeField]
	[Tooltip("Panel whose alpha fades the popup in and out; the one on this object when empty")]
	private UIPanel panel;

	[SerializeField]
	[Tooltip("Seconds the panel takes to fade in or out (unscaled time)")]
	protected float fadeDuration = 0.25f;

	/// <summary>
	/// Run once when the popup has finished hiding. Cleared before it runs, so it may show the popup
	/// again; a subclass clears it to hide without continuing.
	/// </summary>
	protected Action onHideCallback;

	private AnimatedFloat alpha;

	private GUIInteractable[] interactables = new GUIInteractable[0];
	private Transition transition;
	private float transitionTimer;
	private float transitionDuration;

	public bool IsGUIPopupInitialized { get; private set; }

	/// <summary>
	/// True from ShowInternal until HideGUIPopup, fade included.
	/// </summary>
	public bool IsShowing { get; private set; }

	/// <summary>
	/// True while this popup's selection layer is the top one and takes input.
	/// </summary>
	public bool IsInteractive { get; private set; }

	/// <summary>
	/// The panel's alpha, 1 once the popup is fully shown.
	/// </summary>
	protected AnimatedFloat panelAlpha
	{
		get
		{
			if (alpha == null)
			{
				alpha = new AnimatedFloat(0f, SetPanelAlpha, fadeDuration);
			}
			return alpha;
		}
	}

	public GUIInteractable[] Interactables
	{
		get { return interactables; }
	}

	/// <summary>
	/// Input flags for PushSelectionLayer: no player slot, only the system slot (mouse and menu keys).
	/// </summary>
	protected static bool[] SystemInputOnly
	{
		get { return new bool[] { false, false, false, false, true }; }
	}

	/// <summary>
	/// Called once by GUIManager for its popups (or by the first show); every popup starts hidden.
	/// </summary>
	public void InitializeGUIPopup()
	{
		if (IsGUIPopupInitialized)
		{
			return;
		}
		IsGUIPopupInitialized = true;

		AttemptInitializeGUIPopup();

		panelAlpha.Value = 0f;
		gameObject.SetActive(false);
	}

	protected virtual void AttemptInitializeGUIPopup()
	{
		if (panel == null)
		{
			panel = GetComponent<UIPanel>();
		}
	}

	protected virtual void ShowInternal(Action onHide, bool[] allowInputForPlayerIndex, bool fast)
	{
		InitializeGUIPopup();
		onHideCallback = onHide;

		// Already up (or fading in): it keeps its selection layer.
		if (IsShowing)
		{
			return;
		}
		IsShowing = true;

		gameObject.SetActive(true);
		RefreshInteractables();
		GUIInputManager.PushSelectionLayer(this, allowInputForPlayerIndex);

		StartTransition(Transition.Showing, 1f, fast);
	}

	public virtual void HideGUIPopup(bool fast = false)
	{
		if (!IsShowing)
		{
			return;
		}
		IsShowing = false;

		RemoveSelectionLayer();
		StartTransition(Transition.Hiding, 0f, fast);
	}

	protected virtual void GUIPopupShowCompleted()
	{
		panelAlpha.Value = 1f;
	}

	protected virtual void GUIPopupHideCompleted()
	{
		panelAlpha.Value = 0f;
		gameObject.SetActive(false);

		Action onHide = onHideCallback;
		onHideCallback = null;
		if (onHide != null)
		{
			onHide();
		}
	}

	/// <summary>
	/// GUIInputManager calls this when the popup's layer becomes or stops being the top one; a
	/// popup can also lock its own layer's input (the players keep their last selection).
	/// </summary>
	public void SetInteractive(bool isInteractive)
	{
		IsInteractive = isInteractive;

		GUIInputManager.SelectionLayer layer = GUIInputManager.CurrentSelectionLayer;
		if (layer == null || layer.popup != this)
		{
			return;
		}
		for (int i = 0; i < layer.playerStates.Length; i++)
		{
			if (layer.playerStates[i] != null)
			{
				layer.playerStates[i].allowInput = isInteractive;
			}
		}
	}

	/// <summary>
	/// While the GUI is disabled (gameplay runs) a popup still up takes no input; back in a GUI mode
	/// it takes input again if its layer is the top one.
	/// </summary>
	public virtual void SetGUIMode(GUIManager.GUIMode guiMode)
	{
		GUIInputManager.SelectionLayer layer = GUIInputManager.CurrentSelectionLayer;
		if (IsShowing && layer != null && layer.popup == this)
		{
			SetInteractive(guiMode != GUIManager.GUIMode.Disabled);
		}
	}

	/// <summary>
	/// Buttons were added or removed under the popup: the selection layer gets the new list.
	/// </summary>
	protected void ButtonLayoutChanged()
	{
		RefreshInteractables();

		GUIInputManager.SelectionLayer layer = GUIInputManager.CurrentSelectionLayer;
		if (layer == null || layer.popup != this)
		{
			return;
		}
		for (int i = 0; i < layer.playerStates.Length; i++)
		{
			if (layer.playerStates[i] != null)
			{
				layer.playerStates[i].interactables = interactables;
			}
		}
		GUIInputManager.RefreshSelection();
	}

	protected virtual void Update()
	{
		if (transition == Transition.None)
		{
			return;
		}

		transitionTimer += RealTime.deltaTime;
		if (transitionTimer < transitionDuration)
		{
			return;
		}

		Transition finished = transition;
		transition = Transition.None;
		if (finished == Transition.Showing)
		{
			GUIPopupShowCompleted();
		}
		else
		{
			GUIPopupHideCompleted();
		}
	}

	protected virtual void OnDestroy()
	{
		GUIInputManager.SelectionLayer layer = GUIInputManager.CurrentSelectionLayer;
		if (layer != null && layer.popup == this)
		{
			GUIInputManager.PopSelectionLayer();
		}
	}

	private void StartTransition(Transition kind, float targetAlpha, bool fast)
	{
		transition = kind;
		transitionTimer = 0f;
		transitionDuration = fast ? 0f : fadeDuration;

		panelAlpha.Duration = transitionDuration;
		panelAlpha.Target = targetAlpha;
	}

	private void SetPanelAlpha(float alpha)
	{
		if (panel != null)
		{
			panel.alpha = alpha;
		}
	}

	/// <summary>
	/// Takes this popup's layer out of the selection stack. Layers pushed above it (popups shown over
	/// this one) are popped with it and pushed back with the same input flags.
	/// </summary>
	private void RemoveSelectionLayer()
	{
		List<GUIInputManager.SelectionLayer> above = new List<GUIInputManager.SelectionLayer>();
		while (GUIInputManager.CurrentSelectionLayer != null && GUIInputManager.CurrentSelectionLayer.popup != this)
		{
			above.Add(GUIInputManager.CurrentSelectionLayer);
			GUIInputManager.PopSelectionLayer();
		}
		GUIInputManager.PopSelectionLayer();
		IsInteractive = false;

		for (int i = above.Count - 1; i >= 0; i--)
		{
			GUIInputManager.PushSelectionLayer(above[i].popup, InputFlags(above[i]));
		}
	}

	private static bool[] InputFlags(GUIInputManager.SelectionLayer layer)
	{
		bool[] flags = new bool[layer.playerStates.Length];
		for (int i = 0; i < flags.Length; i++)
		{
			flags[i] = layer.playerStates[i] != null;
		}
		return flags;
	}

	/// <summary>
	/// Every button under the popup, inactive ones included, initialized for input.
	/// </summary>
	private void RefreshInteractables()
	{
		interactables = GetComponentsInChildren<GUIInteractable>(true);
		for (int i = 0; i < interactables.Length; i++)
		{
			if (!interactables[i].IsInitialized)
			{
				interactables[i].Initialize();
			}
		}
	}
}
