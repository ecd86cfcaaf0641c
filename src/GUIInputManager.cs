/*
 * Routes menu navigation and mouse input to GUI interactables through a static stack of selection
 * layers, one per interactive popup, where only the top layer's popup is interactive. Each layer
 * holds five SelectionState slots: the lower slots map to player indices, and the last slot holds
 * the system state that SystemSelection exposes. Update takes the first non-null state of the top
 * layer and repairs its selection. It then raycasts the mouse into the GUI layer to find the
 * hovered interactable and turns button presses into Select, Press and Drag calls. Directional
 * keys go through SelectionState.MoveSelection, which scores candidates by gap and alignment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SGF;
using UXRL;
using BradaNo.Tools;
using BradaNo.Tools.Input;

public class GUIInputManager : SessionManagerBase<GUIInputManager> {
	// nested types

	public class SelectionLayer {
		public GUIPopup popup;
		/// <summary>
		/// A null slot accepts no input on this layer.
		/// </summary>
		public SelectionState[] playerStates;
	}

	public class SelectionState {
		public int playerIndex;
		/// <summary>
		/// When false, RefreshSelectionState deselects and remembers the current selection instead
		/// of repairing it.
		/// </summary>
		public bool allowInput = true;
		public GUIInteractable[] interactables;
		public GUIInteractable selected;
		/// <summary>
		/// Restored by RefreshSelectionState when the current selection becomes invalid or when
		/// this layer returns to the top of the stack.
		/// </summary>
		public GUIInteractable lastSelected;
		/// <summary>
		/// A null mouse state means the mouse is ignored for this state, both for hover and for
		/// clicks.
		/// </summary>
		public MouseState mouseState;

		public void SetSelection(GUIInteractable newSelection) {
			// Null, unchanged or disallowed targets are ignored, and selected only changes when
			// the new interactable's Select(true) returns true.
			if (newSelection == null) {
				return;
			}

			if (newSelection == selected) {
				return;
			}

			if( !newSelection.AllowSelection(playerIndex) ) {
				return;
			}

			if (selected != null) {
				lastSelected = selected;
				selected.Select(false, playerIndex);
			}

			if (newSelection.Select(true, playerIndex)) {
				selected = newSelection;

				if( mouseState != null ) {
					// HandleMouseInput waits 0.35 seconds after this timestamp before hover can
					// change the selection.
					mouseState.lastSelectionChangeTime = Time.unscaledTime;
				}
			}
		}

		public void MoveSelection(KeyCode key) {
			if (selected == null) {
				return;
			}

			// If the selected interactable consumes the key itself, no spatial navigation happens.
			if (selected.Key(key, playerIndex)) {
				return;
			}

			// The exponents weight gap distance heavily and alignment lightly in the score below,
			// and lower scores are better.
			float distanceScale = 3.5f;
			float angleScale = 0.5f;
			const float ANGLE_THRESHOLD = 0.01f;

			Vector3 direction;
			switch (key) {
				case KeyCode.UpArrow: direction = Vector3.up; break;
				case KeyCode.DownArrow: direction = Vector3.down; break;
				case KeyCode.RightArrow: direction = Vector3.right; break;
				case KeyCode.LeftArrow: direction = Vector3.left; break;
				case KeyCode.PageDown: case KeyCode.PageUp: return;
				default:
					Debuger.LogError(string.Format("Unimplemented {0}: {1}", key.GetType(), key));
					return;
			}

			// Picks a side per key and turns the search direction one degree toward it. Up leans
			// left, left leans up, right leans down and down leans right. For example, with Up, an
			// item directly to the left gets a dot of about 0.017 and so counts as slightly ahead.
			float directionAngle = Vector3.Angle(direction, Vector3.left) + 45f;
			Vector3 dominantSideVector = new Vector3(-direction.y, direction.x);
			if (directionAngle < 90f || (directionAngle >= 180f && directionAngle < 270f)) {
				dominantSideVector = -dominantSideVector;
			}
			direction = Vector3.RotateTowards(direction, dominantSideVector, Mathf.Deg2Rad, 0f);
			// Converting to world space with the selected item's transform makes navigation follow
			// a rotated menu's own axes.
			direction = selected.transform.TransformDirection(direction);
			dominantSideVector = selected.transform.TransformDirection(dominantSideVector);

			float bestTargetValue = float.MaxValue;
			// While true, no clearly-ahead candidate has been taken yet. The first candidate with
			// a dot of at least 0.01 is accepted whatever its score and clears this flag. After
			// that, near-perpendicular candidates are rejected, so a clearly-ahead item always
			// beats a sideways one.
			bool isInCone = true;
			GUIInteractable bestTarget = null;
			foreach (GUIInteractable interactable in interactables) {
				if(interactable == selected || !interactable.AllowSelection(playerIndex) ) {
					continue;
				}

				// The two closest points give the gap between the two bounds, which is zero when
				// they overlap.
				Vector3 closestPointOnSelectedBounds = selected.selectionCollider.ClosestPointOnBounds(interactable.WorldCenter);
				Vector3 closestPointOnTargetBounds = interactable.selectionCollider.ClosestPointOnBounds(closestPointOnSelectedBounds);
				Vector3 distanceVector = closestPointOnTargetBounds - closestPointOnSelectedBounds;

				// Uses the center-to-center direction, and a dot below -0.01 puts the candidate
				// behind and skips it.
				float angleDotProduct = Vector3.Dot((interactable.WorldCenter - selected.WorldCenter).normalized, direction);
				if(angleDotProduct < -ANGLE_THRESHOLD ) {
					continue;
				}
				angleDotProduct = Mathf.Abs(angleDotProduct);

				// Example: a gap of 9 and a dot of 0.25 give 10^3.5 / 0.5, about 6325. A dot of
				// exactly zero gives infinity, which never beats float.MaxValue.
				var targetValue = Mathf.Pow(distanceVector.magnitude + 1.0f, distanceScale) / Mathf.Pow(angleDotProduct, angleScale);
				if(angleDotProduct < ANGLE_THRESHOLD) {
					if( !isInCone || targetValue >= bestTargetValue ) {
						continue;
					}

					// A sideways candidate must also lie on the preferred side rather than the
					// opposite one.
					float sideDotProduct = Vector3.Dot(dominantSideVector, distanceVector.normalized);
					if(sideDotProduct < -ANGLE_THRESHOLD) {
						continue;
					}
				}
				else if( isInCone ) {
					isInCone = false;
				}
				else if(targetValue > bestTargetValue) {
					continue;
				}

				bestTarget = interactable;
				bestTargetValue = targetValue;
			}

			if (bestTarget != null) {
				// If no candidate qualifies, the selection stays as it is.
				SetSelection(bestTarget);
			}
		}

		public void Press(GUIInteractable interactable, bool pressed, bool released, bool allowClick = true) {
			// Pressing also selects the target; a single call can both press and release it.
			if (pressed) {
				SetSelection(interactable);
				interactable.Press(true, playerIndex, allowClick);
			}

			if (released) {
				interactable.Press(false, playerIndex, allowClick);
			}
		}
	}

	public class MouseState {
		public Vector2 position;
		public Vector2 deltaPosition;
		public GUIInteractable pressedInteractable;
		public Collider pressedCollider;
		public Vector2 pressPosition;
		public GUIInteractable hoveredInteractable;
		public Collider hoveredCollider;
		public GUIInteractable lastHoveredInteractable;
		public Collider lastHoveredCollider;
		public bool isDragging;
		public float lastSelectionChangeTime;
	}

	// private member data

	private static Stack<SelectionLayer> selectionStack = new Stack<SelectionLayer>(4);
	private static RaycastHit[] mouseHitCache = new RaycastHit[8];

	// unity's message methods

	protected override bool Awake() {
		if(!base.Awake()) { return false; }

		// The component stays disabled until application initialization, which enables it in
		// AttemptToInitializeForApplication.
		base.enabled &= IsInitializedForApplication;

		return true;
	}

	private void Update() {
		if (selectionStack.Count == 0) {
			return;
		}

		SelectionLayer currentSelectionLayer = selectionStack.Peek();

		SelectionState systemSelectionState = null;
		// The lowest occupied slot wins, so the system slot is used only when no player slot is
		// filled.
		for (int i = 0; i < currentSelectionLayer.playerStates.Length; i++) {
			if (currentSelectionLayer.playerStates[i] != null) {
				systemSelectionState = currentSelectionLayer.playerStates[i];
				break;
			}
		}

		if (systemSelectionState == null) {
			return;
		}

		if (systemSelectionState != null) {
			RefreshSelectionState(systemSelectionState);

			if (systemSelectionState.allowInput && systemSelectionState.mouseState != null) {
				UpdateMousePosition(systemSelectionState);
				HandleMouseInput(systemSelectionState);

				if (selectionStack.Count == 0 || selectionStack.Peek().GetHashCode() != currentSelectionLayer.GetHashCode()) {
					// a handler for ACTION_KEY_MENU_SELECT/ACTION_KEY_MENU_CANCEL ended up popping the selection layer
					// if we don't exit out here then we'll get a null pointer exception
					return;
				}
			}
		}
	}

	protected override bool AttemptToInitializeForApplication() {
		if(!base.AttemptToInitializeForApplication()) { return false; }

		base.enabled = true;

		return true;
	}

	protected override bool AttemptToTeardownForApplication() {
		base.enabled = false;

		return true;
	}

	// public properties (with private backers)

	public static SelectionLayer CurrentSelectionLayer {
		get {
			return selectionStack.Count > 0 ? selectionStack.Peek() : null;
		}
	}

	public static SelectionState SystemSelection {
		get {
			// Returns the last slot, which is null when the top layer did not allow system input.
			return selectionStack.Count > 0 ? selectionStack.Peek().playerStates.Last() : null;
		}
	}

	// public member methods

	public static void PushSelectionLayer(GUIPopup popup, bool[] allowInputForPlayerIndex) {
		// reset the selection state of anyone who is allowed input on this new selection layer
		if( GUIInputManager.selectionStack.Count > 0 ) {
			// The covered layer's selections move to lastSelected without Select(false) being
			// called. When this layer is popped, RefreshSelection then restores them.
			SelectionLayer oldLayer = GUIInputManager.selectionStack.Peek();
			oldLayer.popup.SetInteractive(false);

			for(int i = 0; i < oldLayer.playerStates.Length; i++) {
				SelectionState playerState = oldLayer.playerStates[i];
				if( playerState != null && playerState.selected != null ) {
					playerState.lastSelected = playerState.selected;
					playerState.selected = null;
				}
			}
		}
		SelectionLayer newLayer = new SelectionLayer() {
			popup = popup,
			playerStates = new SelectionState[5]
		};
		// Every flag except the last maps to the player slot with the same index, and the last
		// flag always maps to slot 4. For example, [true,false,false,false,true] fills slots 0 and
		// 4.
		for (int i = 0; i < allowInputForPlayerIndex.Length - 1; i++) {
			if (allowInputForPlayerIndex[i]) {
				if (GameMode.Current != null) {
					// Each enabled player slot reads the input source of the single
					// GameMode.Current.Player.
					RRPlayer player = GameMode.Current.Player;
					newLayer.playerStates[i] = new SelectionState() {
						playerIndex = i,
						interactables = popup.Interactables,
						mouseState = (player.inputSource != InputSource.MouseAndKeyboard && !GUIManager.PauseMenu.GameIsInPauseMenu) ? null : new MouseState() // no mouse state! (lets the player use keyboard/controller input while a mouse is hovered over an element)
					};

					continue;
				}
				else {
					Debuger.LogError(string.Format("Menu wants input for a player that is not present in the game.\nplayerIndex: {0}, Menu: {1}", i, popup.name));
				}
			}
		}

		if (allowInputForPlayerIndex.Last()) {
			int playerIndex = newLayer.playerStates.Length - 1;
			newLayer.playerStates[playerIndex] = new SelectionState() {
				playerIndex = playerIndex,
				interactables = popup.Interactables,
				mouseState = new MouseState() // need the mouse state, since this layer could be the main menu
			};
		}

		popup.SetInteractive(true);
		// The popup is made interactive and pushed before RefreshSelection, so the new top layer
		// receives its initial selections.
		selectionStack.Push(newLayer);

		RefreshSelection();
	}

	public static void PopSelectionLayer() {
		if (selectionStack.Count > 0) {
			// The popped layer's popup stops being interactive, and the layer below becomes
			// interactive and has its selections restored.
			selectionStack.Pop().popup.SetInteractive(false);
		}
		if (selectionStack.Count > 0) {
			SelectionLayer oldLayer = selectionStack.Peek();
			oldLayer.popup.SetInteractive(true);

			RefreshSelection();
		}
	}

	public static void RefreshSelection() {
		if (selectionStack.Count == 0) {
			return;
		}

		SelectionLayer currentSelectionLayer = selectionStack.Peek();

		for (int i = 0; i < currentSelectionLayer.playerStates.Length; i++) {
			if(currentSelectionLayer.playerStates[i] != null) {
				RefreshSelectionState(currentSelectionLayer.playerStates[i]);
			}
		}
	}

	// private member methods

	private static void RefreshSelectionState(SelectionState selectionState) {
		// With input disallowed, the current selection is deselected but kept in lastSelected for
		// later.
		if (!selectionState.allowInput) {
			if (selectionState.selected != null) {
				selectionState.lastSelected = selectionState.selected;

				selectionState.selected.Select(false, selectionState.playerIndex);
				selectionState.selected = null;
			}

			return;
		}

		bool selectedNotInMenu = false;
		bool missingSelection = false;

		if (selectionState.selected == null) {
			missingSelection = true;
		}
		else {
			// A selection counts as invalid when it is missing from the menu's interactables or no
			// longer allows selection.
			selectedNotInMenu |= !selectionState.interactables.Contains(selectionState.selected);
			selectedNotInMenu |= !selectionState.selected.AllowSelection(selectionState.playerIndex);
		}

		if (selectedNotInMenu || missingSelection) {
			// prefer the last select if it's still allowed to be selected
			GUIInteractable lastSelectedButton = selectionState.lastSelected;
			if (lastSelectedButton != null && lastSelectedButton.AllowSelection(selectionState.playerIndex)) {
				selectionState.SetSelection(lastSelectedButton);

				return;
			}

			GUIInteractable newSelection = null;
			// Fallback search: the first selectable startsSelected item wins, otherwise the first
			// selectable item in array order. For [A disallowed, B, C startsSelected] this picks
			// C; without C's flag it picks B.
			for (int i = 0; i < selectionState.interactables.Length; i++) {
				GUIInteractable interactable = selectionState.interactables[i];
				if(!interactable.AllowSelection(selectionState.playerIndex)) {
					continue;
				}

				// if an element starts selected, select it!
				if (interactable.startsSelected) {
					newSelection = interactable;
					break;
				}
				else if(newSelection == null) {
					// otherwise keep the first selection if we already have one
					newSelection = interactable;
				}
			}
			if (newSelection != null) {
				selectionState.SetSelection(newSelection);
			}
		}
	}

	private static void UpdateMousePosition(SelectionState s) {
		MouseState m = s.mouseState;
		Vector2 prevMousePosition = m.position;
		m.position = Input.mousePosition;
		// The delta is measured from the previous frame, and the previous hover is kept in the
		// last fields for enter and exit comparisons.
		m.deltaPosition = m.position - prevMousePosition;

		m.lastHoveredInteractable = m.hoveredInteractable;
		m.lastHoveredCollider = m.hoveredCollider;
		m.hoveredInteractable = null;
		m.hoveredCollider = null;

		Camera popupCamera = GUIManager.GUICamera.Camera;
		Vector3 viewportMousePosition = popupCamera.ScreenToViewportPoint(m.position);
		// On a NaN or out-of-viewport position the method returns with nothing hovered.
		if (float.IsNaN(viewportMousePosition.x) || float.IsNaN(viewportMousePosition.y)) {
			return;
		}

		if (viewportMousePosition.x < 0 || viewportMousePosition.x > 1 || viewportMousePosition.y < 0 || viewportMousePosition.y > 1) {
			return;
		}

		Ray mouseRay = popupCamera.ScreenPointToRay(m.position);
		// Only colliders on the configured GUI layer are hit, and the ray spans the camera's clip
		// range.
		int mask = 1 << Overseer.Instance.GeneralData.GUILayer;
		float maxDistance = popupCamera.farClipPlane - popupCamera.nearClipPlane;

		mouseHitCache = Physics.RaycastAll(mouseRay, maxDistance, mask);
		int hitCount = mouseHitCache.Length;

		// Among hits, the collider with the highest NGUI raycast depth that is also visible to
		// UICamera becomes the hover. Invisible widgets, failed hit checks, nearly transparent
		// parents and colliders without an interactable are skipped.
		int highestRaycastDepth = int.MinValue;
		for (int i = 0; i < hitCount; i++) {
			Collider collider = mouseHitCache[i].collider;
			UIWidget widget = collider.GetComponent<UIWidget>();
			if (widget != null) {
				if (!widget.isVisible || (widget.hitCheck != null && !widget.hitCheck(mouseHitCache[i].point))) {
					continue;
				}
			}
			else {
				UIRect widgetRect = NGUITools.FindInParents<UIRect>(collider.gameObject);
				if (widgetRect != null && widgetRect.finalAlpha < 0.001f ) {
					continue;
				}
			}

			GUIInteractable interactable = collider.GetComponentInParent<GUIInteractable>();
			if(interactable == null || !interactable.AllowInteraction) {
				continue;
			}

			int raycastDepth = NGUITools.CalculateRaycastDepth(collider.gameObject);
			if (raycastDepth > highestRaycastDepth && UICamera.IsVisible(mouseHitCache[i].point, collider.gameObject)) {
				highestRaycastDepth = raycastDepth;

				m.hoveredInteractable = interactable;
				m.hoveredCollider = collider;
			}
		}
	}

	private static void HandleMouseInput(SelectionState s) {
		MouseState m = s.mouseState;
		// Only the primary button is read, and on the press frame both held and down are true.
		bool mouseButtonIsHeld = Input.GetMouseButton(0);
		bool mouseButtonDown = Input.GetMouseButtonDown(0);
		bool noLongerHoldingMouseButton = Input.GetMouseButtonUp(0);

		if (mouseButtonIsHeld) {
			if (m.pressedInteractable != null) {
				// The drag delta is measured from the press position, not per frame.
				Vector3 delta3 = m.position - m.pressPosition;
				bool overPressedCollider = (m.hoveredInteractable == m.pressedInteractable);
				bool lastOverPressedCollider = (m.lastHoveredInteractable == m.pressedInteractable);

				if (overPressedCollider) {
					if (!lastOverPressedCollider) {
						// reentered pressed collider, enter drag state
						s.Press(m.pressedInteractable, true, false, true);

						m.pressedInteractable.DragEnter(s.playerIndex);
					}

					// The comparison uses squared pixels, so 16 means 4 pixels of movement.
					if (!m.isDragging && delta3.sqrMagnitude > 16f) // 4px
                    {
						// became a drag
						m.isDragging = true;

						m.pressedInteractable.DragEnter(s.playerIndex);
					}
					if (m.isDragging) {
						m.pressedInteractable.DragOver(delta3, s.playerIndex);
						m.pressedInteractable.Drag(delta3, s.playerIndex);
					}
				}
				else {
					// When the pointer leaves the pressed item, it is released with clicks
					// disallowed. If no drag was running yet, a full enter, over, drag and exit
					// sequence fires at once.
					bool dragEnded = false;
					if (lastOverPressedCollider) {
						s.Press(m.pressedInteractable, false, true, false);

						if (!m.isDragging) {
							// exited press state, end press in preparation for a drag
							dragEnded = true;
							m.isDragging = true;

							m.pressedInteractable.DragEnter(s.playerIndex);
							m.pressedInteractable.DragOver(delta3, s.playerIndex);
							m.pressedInteractable.Drag(delta3, s.playerIndex);
							m.pressedInteractable.DragExit(s.playerIndex);
						}
					}
					if (m.isDragging && !dragEnded) {
						// end of drag due to leaving interactable
						m.pressedInteractable.Drag(delta3, s.playerIndex);
					}
				}
			}
		}
		else if (m.hoveredInteractable != null && m.deltaPosition != Vector2.zero && m.hoveredInteractable.AllowSelection(s.playerIndex) && Time.unscaledTime - m.lastSelectionChangeTime > 0.35f) {
			s.SetSelection(m.hoveredInteractable);
			// Zeroing overrides the time SetSelection just wrote, so hover selections do not hold
			// off later hover changes.
			m.lastSelectionChangeTime = 0.0f;
		}
		if (mouseButtonDown) {
			// The press frame records the target and position, clears drag state, and selects and
			// presses the hovered item with clicks allowed.
			m.pressedInteractable = m.hoveredInteractable;
			m.pressedCollider = m.hoveredCollider;
			m.pressPosition = m.position;
			m.isDragging = false;

			if (m.pressedInteractable != null) {
				s.SetSelection(m.pressedInteractable);
				s.Press(m.pressedInteractable, true, false);
			}
		}
		if (noLongerHoldingMouseButton) {
			// On release, a click is sent only if the pointer is still over the pressed item.
			// Press state is then cleared and the hovered item becomes selected.
			if (m.pressedInteractable != null) {
				bool overPressedCollider = (m.hoveredInteractable == m.pressedInteractable);

				// held drag over she same collider, trigger a click
				if (overPressedCollider) {
					s.Press(m.pressedInteractable, false, true);
				}
			}

			m.pressedInteractable = null;
			m.pressedCollider = null;
			m.pressPosition = Vector2.zero;
			m.isDragging = false;

			if (m.hoveredInteractable != null) {
				s.SetSelection(m.hoveredInteractable);
			}
		}
	}
}
