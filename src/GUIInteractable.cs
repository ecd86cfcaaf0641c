/*
 * Runs one UI control's selection, press, click, drag and key input for five player slots, each
 * with its own selected, pressed and allowed flags. Each action passes a gate before it runs. The
 * gate combines the interactive flag, whether the component is active and enabled, a per-kind flag
 * and the slot's allowed flag. A change of state is passed to the C# callbacks, to SendMessage on
 * collected child objects, to GUITextState children and to NGUI buttons. Initialize fills the
 * arrays these loops walk. UpdateInteractiveState calls it lazily, so Select, Press and Click rely
 * on it having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SGF.Extensions;
using BradaNo.Tools.NGUI;


public class GUIInteractable : MonoBehaviour
{
	public enum Direction
	{
		Up,
		Down,
		Left,
		Right
	}

	/// <summary>
	/// Per-slot state. isAllowed vetoes every kind of interaction for that slot, and
	/// selectionHighlight is the animator shown while the slot selects this control.
	/// </summary>
	public struct PlayerState
	{
		public bool isAllowed;
		public bool isSelected;
		public bool isPressed;
		public GUIAnimator selectionHighlight;
	}

	public bool startsSelected;

	// Note: Not every control has a selection collider
	// This should make the collider so it completely encompass the user interface control
	public BoxCollider selectionCollider;

	// the Sprite to focus on
	public UISprite buttonSprite;

	[SerializeField]
	private GUIAnimator selectionHighlightP0;

	[SerializeField]
	private GUIAnimator selectionHighlightP1;

	[SerializeField]
	private GUIAnimator selectionHighlightP2;

	[SerializeField]
	private GUIAnimator selectionHighlightP3;

	[SerializeField]
	private bool isSelectable = true;

	[SerializeField]
	private bool isPressable = true;

	[SerializeField]
	private bool isClickable = true;

	[SerializeField]
	private bool isCloseButton;

	/// <summary>
	/// Fixed at five slots. Initialize maps slots 0 to 3 to the P0 to P3 highlights and gives slot
	/// 4 the P0 highlight. Any playerIndex outside 0 to 4 throws when a method indexes this array.
	/// </summary>
	[NonSerialized]
	public PlayerState[] playerStates = new PlayerState[5];

	public GUIAnimator clickAnimator;


	public Action<bool, int> onSelect;

	public Action<bool, int> onPress;

	public Action onClick;

	public Action<GUIInteractable, int> onClickWithReference;

	[NonSerialized]
	public List<GameObject> statefulObjects = new List<GameObject>();

	[NonSerialized]
	public IGUIStateful[] guiStatefulObjects;

	[NonSerialized]
	public UIButton[] nguiButtons;

	private bool isInteractive = true;


    /// <summary>
    /// Uses the world-space center of the collider's bounds when a collider is assigned, otherwise
    /// the transform's pivot position.
    /// </summary>
    public Vector3 WorldCenter
    {
        get
        {
            if (this.selectionCollider != null)
            {
                return this.selectionCollider.bounds.center;
            }
            return this.transform.position;
        }
    }

    
    public virtual void Initialize()
    {
        // Set before anything else because UpdateInteractiveState calls Initialize whenever this
        // flag is false, and the call below would otherwise recurse.
        this.IsInitialized = true;

        this.playerStates[0].selectionHighlight = this.selectionHighlightP0 ?? this.selectionHighlightP0;

        // A slot without its own highlight falls back to the P0 highlight.
        this.playerStates[1].selectionHighlight = this.selectionHighlightP1 ?? this.selectionHighlightP0;

        this.playerStates[2].selectionHighlight = this.selectionHighlightP2 ?? this.selectionHighlightP0;

        this.playerStates[3].selectionHighlight = this.selectionHighlightP3 ?? this.selectionHighlightP0;

        this.playerStates[4].selectionHighlight = this.selectionHighlightP0 ?? this.selectionHighlightP0;

        // Every slot starts allowed, so only code that clears isAllowed can shut a player out.
        for (int playerIndex = 0; playerIndex < this.playerStates.Length; playerIndex++)
        {
            this.playerStates[playerIndex].isAllowed = true;
        }

        
        // Passing true includes inactive children, so buttons that are hidden at this moment still
        // receive state changes later.
        this.nguiButtons = this.GetComponentsInChildren<UIButton>(true);

        for (int i = 0; i < this.nguiButtons.Length; i++)
        {
            GameObject obj = this.nguiButtons[i].gameObject;
            // The Contains check keeps a GameObject that has both a UIButton and a UIButtonScale
            // from being listed twice, so it gets each SendMessage once.
            if (!this.statefulObjects.Contains(obj))
            {
                this.statefulObjects.Add(obj);
            }
        }

        
        UIButtonScale[] nguiButtonScales = this.GetComponentsInChildren<UIButtonScale>(true);

        for (int i = 0; i < nguiButtonScales.Length; i++)
        {
            GameObject obj = nguiButtonScales[i].gameObject;
            if (!this.statefulObjects.Contains(obj))
            {
                this.statefulObjects.Add(obj);
            }
        }

        this.guiStatefulObjects = this.GetComponentsInChildren<GUITextState>(true);

        // When the object is inactive the refresh is left to OnEnable, which runs it once the
        // object is initialized.
        if (this.isActiveAndEnabled)
        {
            this.UpdateInteractiveState();
        }
        if (this.buttonSprite != null && this.selectionCollider != null)
        {
            
            // Centers the collider on the sprite's local position so that selection tests line up
            // with the visible sprite.
            this.selectionCollider.center = this.buttonSprite.transform.localPosition;
        }
    }


	// We don't use Awake() or Start() to do actual initialization because
	// the GameObject may not be active at that point, and Awake() and Start()
	// will never be called.
	public bool IsInitialized
    {
        get;
        private set;
    }
    

	private void OnEnable()
    {
        if (this.IsInitialized)
        {
            // This will take care of the scenario where we are re-enabling the previously active control.
            this.UpdateInteractiveState();
        }
    }

	private void OnDisable()
    {
        // This will take care of the scenario where we are disabling the active control.
        if (!Overseer.IsApplicationQuitting)
        {
            this.UpdateInteractiveState();
        }
    }

    /// <summary>
    /// All three must hold. For example, with IsInteractive true, the object active, isSelectable
    /// true and playerStates[2].isAllowed false, slot 2 is refused while slots 0, 1, 3 and 4 are
    /// accepted.
    /// </summary>
    public bool AllowSelection(int playerIndex)
    {
        return this.AllowInteraction && this.isSelectable && this.playerStates[playerIndex].isAllowed;
    }

    public bool IsSelectable
    {
        get
        {
            return this.isSelectable;
        }
        set
        {
            // Only a real change triggers the refresh, so assigning the same value costs nothing.
            if (value != this.isSelectable)
            {
                this.isSelectable = value;
                this.UpdateInteractiveState();
            }
        }
    }

    public bool AllowPress(int playerIndex)
    {
        return this.AllowInteraction && this.isPressable && this.playerStates[playerIndex].isAllowed;
    }

    public bool IsPressable
    {
        get
        {
            return this.isPressable;
        }
        set
        {
            if (this.isPressable != value)
            {
                this.isPressable = value;
                this.UpdateInteractiveState();
            }
        }
    }

    public bool AllowClick(int playerIndex)
    {
        return this.AllowInteraction && this.isClickable && this.playerStates[playerIndex].isAllowed;
    }

    public bool IsClickable
    {
        get
        {
            return this.isClickable;
        }
        set
        {
            // Unlike the other setters, this one refreshes on every assignment, even when the
            // value is unchanged.
            this.isClickable = value;
            this.UpdateInteractiveState();
        }
    }

    /// <summary>
    /// Deactivating the GameObject or disabling the component turns every Allow check false for all
    /// slots, whatever the per-kind flags say.
    /// </summary>
    public bool AllowInteraction
    {
        get
        {
            return this.isInteractive && this.isActiveAndEnabled;
        }
    }

    public bool IsInteractive
    {
        get
        {
            return this.isInteractive;
        }
        set
        {
            if (value != this.isInteractive)
            {
                this.isInteractive = value;
                this.UpdateInteractiveState();
            }
        }
    }

    /// <summary>
    /// Brings every dependent in line with the current gates. It toggles the NGUI buttons, releases
    /// presses that are no longer allowed without firing a click, drops selections that are no
    /// longer allowed, and then sets each GUITextState to Disabled or Normal. That last step
    /// overrides any Selected or Pressed look set earlier.
    /// </summary>
    private void UpdateInteractiveState()
    {
        if (!this.IsInitialized)
        {
            this.Initialize();
        }

        for (int i = 0; i < this.nguiButtons.Length; i++)
        {
            this.nguiButtons[i].enabled = this.AllowInteraction;
        }

        for (int i = 0; i < this.playerStates.Length; i++)
        {
            // Releases run before deselection. For example, if slot 1 is pressed and selected when
            // IsInteractive goes false, Press(false, 1, false) fires the release events and shows
            // Selected, and then Select(false, 1) hides the highlight.
            if (this.playerStates[i].isPressed && !this.AllowPress(i))
            {
                this.Press(false, i, false);
            }
        }

        for (int i = 0; i < this.playerStates.Length; i++)
        {
            if (this.playerStates[i].isSelected && !this.AllowSelection(i))
            {
                this.Select(false, i);
            }
        }

        // Disabled when the control can do none of the three actions, or when it is switched off
        // as a whole. Unlike AllowInteraction, this ignores whether the object is active.
        bool shouldBeDisabled = (!this.IsSelectable && !this.IsPressable && !this.IsClickable) || !this.IsInteractive;

        for (int i = 0; i < this.guiStatefulObjects.Length; i++)
        {
            this.guiStatefulObjects[i].GoToState(shouldBeDisabled ? GUIState.Disabled : GUIState.Normal);
        }
        
        this.UpdateNGUIButtonState();
    }

    /// <summary>
    /// The gate applies only when selecting. Deselecting always goes through, so
    /// UpdateInteractiveState can always clear a slot. Returns false when the slot is already in
    /// the requested state, so callers can tell a real change from a no-op.
    /// </summary>
    public bool Select(bool isSelected, int playerIndex)
    {
        if (!this.AllowSelection(playerIndex) && isSelected)
        {
            return false;
        }
        if (isSelected == this.playerStates[playerIndex].isSelected)
        {
            return false;
        }

        this.playerStates[playerIndex].isSelected = isSelected;
        GUIAnimator knownSelectionHighlight = this.playerStates[playerIndex].selectionHighlight;

        if (knownSelectionHighlight != null)
        {
            knownSelectionHighlight.GoToState(isSelected ? GUIAnimator.State.Show : GUIAnimator.State.Hide, true, !this.isActiveAndEnabled, 0f);
        }

        if (this.onSelect != null)
        {
            this.onSelect(isSelected, playerIndex);
        }

        for (int i = 0; i < this.statefulObjects.Count; i++)
        {
            this.statefulObjects[i].SendMessage("OnSelect", isSelected, SendMessageOptions.DontRequireReceiver);
        }

        for (int i = 0; i < this.guiStatefulObjects.Length; i++)
        {
            // The GUITextState children are shared by all slots. The slot that changed last
            // decides their look, even if another slot still has the control selected.
            this.guiStatefulObjects[i].GoToState(isSelected ? GUIState.Selected : GUIState.Normal);
        }

        this.UpdateNGUIButtonState();
        return true;
    }

    /// <summary>
    /// A release always passes the first gate. A press that the press gate refuses still goes ahead
    /// when a click is allowed. In that case the pressed flag is recorded silently, and the later
    /// release fires the release events and the click.
    /// </summary>
    public bool Press(bool isPressed, int playerIndex, bool doClickOnRelease = true)
    {
        bool allowPress = this.AllowPress(playerIndex) || !isPressed;
        if (!allowPress && !this.AllowClick(playerIndex))
        {
            return false;
        }
        if (isPressed == this.playerStates[playerIndex].isPressed)
        {
            return false;
        }
        this.playerStates[playerIndex].isPressed = isPressed;

        if (allowPress)
        {
            this.OnPress(isPressed, playerIndex);

            if (this.onPress != null)
            {
                this.onPress(isPressed, playerIndex);
            }

            for (int i = 0; i < this.statefulObjects.Count; i++)
            {
                this.statefulObjects[i].SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
            }

            // On release the look goes back to Selected if this slot still has the control
            // selected, otherwise to Normal.
            GUIState foundStatefulGUIState = isPressed ? GUIState.Pressed : (this.playerStates[playerIndex].isSelected ? GUIState.Selected : GUIState.Normal);
            for (int i = 0; i < this.guiStatefulObjects.Length; i++)
            {
                this.guiStatefulObjects[i].GoToState(foundStatefulGUIState);
            }

            this.UpdateNGUIButtonState();
        }

        // The click animator is shown on every release that asks for a click, even when Click then
        // refuses and returns false. Press still returns true in that case.
        if (doClickOnRelease && !isPressed)
        {
            if (clickAnimator != null)
            {
                clickAnimator.GoToState(GUIAnimator.State.Show, true, false, 0f);
            }
            this.Click(playerIndex);
        }

        return true;
    }

    protected virtual void OnPress(bool isPressed, int playerIndex)
    {
    }

    /// <summary>
    /// Runs in a fixed order: the plain callback, the callback that receives this control, the
    /// OnClick messages, the NGUI refresh, and then the close sound or the click sound.
    /// </summary>
    public bool Click(int playerIndex)
    {
        if (!this.AllowClick(playerIndex))
        {
            return false;
        }

        if (this.onClick != null)
        {
            this.onClick();
        }
        if (this.onClickWithReference != null)
        {
            this.onClickWithReference(this, playerIndex);
        }

        for (int i = 0; i < this.statefulObjects.Count; i++)
        {
            this.statefulObjects[i].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        this.UpdateNGUIButtonState();
        GUIManager.PlayGUISound(isCloseButton ? GUIManager.OnCloseClip : GUIManager.OnClickClip, 1f, 1f);

        return true;
    }

    /// <summary>
    /// DragEnter sends OnDragOver and DragExit sends OnDragOut. DragOver forwards the drag delta as
    /// OnDrag. Drag only calls the virtual hook. All four use the press gate.
    /// </summary>
    public bool DragEnter(int playerIndex)
    {
        if (!this.AllowPress(playerIndex))
        {
            return false;
        }

        for (int i = 0; i < this.statefulObjects.Count; i++)
        {
            this.statefulObjects[i].SendMessage("OnDragOver", SendMessageOptions.DontRequireReceiver);
        }
        return true;
    }

    public bool DragOver(Vector2 totalDelta, int playerIndex)
    {
        if (!this.AllowPress(playerIndex))
        {
            return false;
        }
        for (int i = 0; i < this.statefulObjects.Count; i++)
        {
            this.statefulObjects[i].SendMessage("OnDrag", totalDelta, SendMessageOptions.DontRequireReceiver);
        }
        return true;
    }

    public bool Drag(Vector2 totalDelta, int playerIndex)
    {
        if (!this.AllowPress(playerIndex))
        {
            return false;
        }

        this.OnDrag(totalDelta, playerIndex);
        return true;
    }

	protected virtual void OnDrag(Vector2 totalDelta, int playerIndex)
    {
    }

    public bool DragExit(int playerIndex)
    {
        if (!this.AllowPress(playerIndex))
        {
            return false;
        }
        for (int i = 0; i < this.statefulObjects.Count; i++)
        {
            this.statefulObjects[i].SendMessage("OnDragOut", SendMessageOptions.DontRequireReceiver);
        }

        return true;
    }

    public bool Key(KeyCode key, int playerIndex)
    {
        return this.OnKey(key, playerIndex);
    }

    /// <summary>
    /// Returning false means the key was not handled. Subclasses override this to consume keys.
    /// </summary>
    protected virtual bool OnKey(KeyCode key, int playerIndex)
    {
        return false;
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, the buttons are disabled when the control can
    /// neither be pressed nor clicked, or when it is not interactive. Selectability plays no part
    /// here. For example, a control that can only be selected shows its NGUI buttons as Disabled.
    /// </summary>
    private void UpdateNGUIButtonState()
    {
        if (!this.IsPressable && !this.IsClickable || !this.IsInteractive)
        {
            for (int i = 0; i < this.nguiButtons.Length; i++)
            {
                this.nguiButtons[i].SetState(UIButtonColor.State.Disabled, false);
            }
        }
        else
        {
            for (int i = 0; i < this.nguiButtons.Length; i++)
            {
                this.nguiButtons[i].SetState(UIButtonColor.State.Normal, false);
            }
        }
    }
}
