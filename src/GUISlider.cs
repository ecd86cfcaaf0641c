/*
 * A stepped slider. Value is an integer step clamped to the range 0 to numberOfSteps − 1, and each
 * actual change moves the thumb and fires onValueChange. In the standard setup from Initialize,
 * the arrow buttons and the left and right arrow keys step the value. InitializeGarage limits
 * input to one player plus an optional system slot, and sends arrow clicks to the caller's
 * callbacks in place of stepping. Pressing or dragging on the background or the thumb sets the
 * value from where the mouse ray meets the slider plane.
 */
using System;
using UnityEngine;
using BradaNo.Tools;

public class GUISlider : GUIInteractable
{
    public GUIInteractable LeftButton
    {
        get
        {
            return leftArrowButton;
        }
    }
    public GUIInteractable RightButton
    {
        get
        {
            return rightArrowButton;
        }
    }

    public int Value
    {
        get
        {
            return _value;
        }

        set
        {
            // With 5 steps, setting 7 stores 4 and setting −1 stores 0; assigning the value
            // already held does nothing, so at the ends of the range no callback fires.
            int index = Mathf.Clamp(value, 0, numberOfSteps - 1);

            if (_value != index)
            {
                _value = index;
                UpdateThumbPosition();

                if (onValueChange != null)
                {
                    onValueChange(_value);
                }
            }
        }
    }

    [SerializeField]
    private BoxCollider sliderBackgroundCollider;

    [SerializeField]
    private UISprite sliderBackgroundSprite;

    [SerializeField]
    private BoxCollider sliderThumbCollider;

    [SerializeField]
    private UISprite sliderThumbSprite;

    [SerializeField]
    private GUIInteractable leftArrowButton;

    [SerializeField]
    private GUIInteractable rightArrowButton;

    [SerializeField]
    private UIWidget contentWidget;

    [NonSerialized]
    public int numberOfSteps;
    /// <summary>
    /// It starts at −1, which no clamped value can equal, so the first assignment always moves the
    /// thumb and fires the callback.
    /// </summary>
    private int _value = -1;
    /// <summary>
    /// When true, key handling is off and the arrows run the caller's actions.
    /// </summary>
    private bool isGarage;

    public Action<int> onValueChange;

    public override void Initialize()
    {
        base.Initialize();

        // The arrows are added with +=, so calling Initialize more than once would step the value
        // more than once per click.
        leftArrowButton.onClick += LeftArrowClick;
        rightArrowButton.onClick += RightArrowClick;
        isGarage = false;
    }
    public void InitializeGarage
       (
           int numSteps, int currentIndex,
           int playerIndex, bool allowSystemInput,
           Action<int> onChange, Action leftClick, Action rightClick
       )
    {
        if (!IsInitialized)
        {
            Initialize();
        }

        numberOfSteps = numSteps;

        // Each of the three interactables accepts input only from playerIndex.
        for(int i = 0; i < leftArrowButton.playerStates.Length; i++)
        {
            leftArrowButton.playerStates[i].isAllowed = i == playerIndex;
        }
        for (int i = 0; i < rightArrowButton.playerStates.Length; i++)
        {
            rightArrowButton.playerStates[i].isAllowed = i == playerIndex;
        }
        for (int i = 0; i < playerStates.Length; i++)
        {
            playerStates[i].isAllowed = i == playerIndex;
        }

        // Slot 4 is set after the loop, so allowSystemInput overrides the loop's result for that
        // slot.
        playerStates[4].isAllowed = allowSystemInput;

        // Plain assignment replaces the LeftArrowClick and RightArrowClick handlers, so the arrows
        // no longer change Value here.
        leftArrowButton.onClick = leftClick;
        rightArrowButton.onClick = rightClick;
        onValueChange = onChange;
        leftArrowButton.playerStates[4].isAllowed = allowSystemInput;
        rightArrowButton.playerStates[4].isAllowed = allowSystemInput;
        // numberOfSteps is set above, before this assignment, so the clamp uses the new range.
        Value = currentIndex;
        isGarage = true;
    }



    public void SetInteractive(bool isInteractive)
    {
        // Non-interactive sliders are dimmed to 20% opacity and the component is disabled.
        contentWidget.alpha = isInteractive ? 1f : 0.2f;
        
        enabled = isInteractive;

        leftArrowButton.IsInteractive = isInteractive;
        rightArrowButton.IsInteractive = isInteractive;
    }

    private void LeftArrowClick()
    {
        Value--;
    }
    private void RightArrowClick()
    {
        Value++;
    }

    protected override bool OnKey(KeyCode key, int playerIndex)
    {
        if (isGarage)
        {
            // In garage mode the keys are left unconsumed so that other handlers can receive them.
            return false;
        }

        if (key == KeyCode.RightArrow)
        {   
            Value ++;
            return true;
        }
        else if (key == KeyCode.LeftArrow)
        {
            Value--;
            return true;
        }

        return false;
    }

    protected override void OnPress(bool isPressed, int playerIndex)
    {
        if (isPressed)
        {
            // A press counts as a zero-length drag, so clicking jumps straight to the step under
            // the cursor.
            OnDrag(Vector2.zero, playerIndex);
        }
    }
    protected override void OnDrag(Vector2 totalDelta, int playerIndex)
    {
        GUIInputManager.SelectionLayer layer = GUIInputManager.CurrentSelectionLayer;

        GUIInputManager.SelectionState state = layer.playerStates[playerIndex];

        if (state.mouseState == null)
        {
            return;
        }

        if (state.mouseState.pressedCollider == sliderBackgroundCollider
            || state.mouseState.pressedCollider == sliderThumbCollider)
        {
            Transform backgroundTransform = sliderBackgroundCollider.transform;
            Vector3 mouseHitPosition = Vector3.zero;

            if (GetMouseHitPosition(backgroundTransform, ref mouseHitPosition))
            {
                float sliderWidth = backgroundTransform.TransformVector(new Vector3(sliderBackgroundCollider.size.x, 0f, 0f)).magnitude;
                float mouseIntersectPosition = Vector3.Dot(mouseHitPosition - backgroundTransform.position, backgroundTransform.right);

                // The dot product measures the hit from the slider's centre along its right axis,
                // and adding half the width turns that into a distance from the left edge.
                float sliderLeftEdgeXPos = mouseIntersectPosition + 0.5f * sliderWidth;
                // For example, a width of 2 and 5 steps with a hit 0.3 right of centre gives 1.3 /
                // 2 × 4 = 2.6, which rounds to step 3; hits past either edge are clamped by the
                // setter.
                Value = Mathf.RoundToInt((sliderLeftEdgeXPos / sliderWidth) * (numberOfSteps - 1));
            }
            else
            {
                SGF.Debuger.LogError(string.Format("Raycast didn't find the slider being pressed or dragged.\nSlider: '{0}'", name));
            }
        }
    }

    private bool GetMouseHitPosition(Transform transform,ref Vector3 hitWorldPosition)
    {
        Camera camera = GUIManager.GUICamera.Camera;
        Ray mouseRay = camera.ScreenPointToRay(Input.mousePosition);

        // The plane passes through the background and faces its back; Raycast returns false when
        // the ray is parallel to the plane or points away from it.
        Plane horizontalPlane = new Plane(-transform.forward, transform.position);
        float distanceToIntersect = 0f;

        if (horizontalPlane.Raycast(mouseRay, out distanceToIntersect))
        {
            hitWorldPosition = mouseRay.GetPoint(distanceToIntersect);
            return true;
        }

        return false;
    }

    private void UpdateThumbPosition()
    {
        if (numberOfSteps == 1)
        {
            // A single step would make the divisor below zero, so the thumb is left where it is.
            return;
        }

        Transform backgroundTransform = sliderBackgroundCollider.transform;
        float sliderWidth = backgroundTransform.TransformVector(new Vector3(sliderBackgroundCollider.size.x, 0f, 0f)).magnitude;
        Vector3[] sliderCorners = sliderThumbSprite.worldCorners;
        float sliderThumbWidth = (sliderCorners[3] - sliderCorners[0]).magnitude;
        float xMovableWidth = sliderWidth - sliderThumbWidth;

        float percent = (float)Value / (float)(numberOfSteps - 1);
        // For example, with 5 steps and a value of 3, percent is 0.75, so the thumb centre sits
        // 0.25 of the movable width right of the middle.
        float thumbCenterAxis = (percent - 0.5f) * xMovableWidth;

        Transform thumbTransform = sliderThumbCollider.transform;
        // The world offset is scaled by the thumb's inverse world scale along its right axis
        // before it is written as a local x.
        float thumbMoveScale = thumbTransform.InverseTransformVector(thumbTransform.right).magnitude;
        thumbTransform.SetLocalX(thumbCenterAxis * thumbMoveScale);
    }
}
