/*
 * Shows an input binding as a background sprite, an overlay sprite and a label, with an optional
 * second copy used for double-tap bindings. It then places the background sprites horizontally
 * around the root widget's pivot. SetAlignment sets that pivot from a horizontal alignment, and
 * UpdateDisplay reads it to choose the layout, so alignment changes take effect on the next
 * UpdateDisplay.
 */
using UnityEngine;
using SGF;
using BradaNo.Tools;
using BradaNo.Tools.Input;

public class GUIInputBindingDisplay : MonoBehaviour, IResetable {
	// custom editor settings

	[SerializeField]
	private UISprite binding1BackgroundSprite;

	[SerializeField]
	private UISprite binding1OverlaySprite;

	[SerializeField]
	private UILabel binding1Label;

	[SerializeField]
	private UISprite binding2BackgroundSprite;

	[SerializeField]
	private UISprite binding2OverlaySprite;

	[SerializeField]
	private UILabel binding2Label;

	[SerializeField]
	private UIWidget widget;

	// public member methods

	public void SetAlignment(HorizontalAlignment alignment) {
		UIWidget.Pivot pivot;
		switch (alignment) {
			// Only the three horizontal pivots are supported; any other alignment logs an error
			// and leaves the pivot unchanged.
			case HorizontalAlignment.Left: pivot = UIWidget.Pivot.Left; break;
			case HorizontalAlignment.Center: pivot = UIWidget.Pivot.Center; break;
			case HorizontalAlignment.Right: pivot = UIWidget.Pivot.Right; break;
			default:
				Debuger.LogError(string.Format("Unimplemented {0}: {1}", alignment.GetType(), alignment));
				return;
		}

		// Sets rawPivot and then re-runs anchoring so the widget is laid out with the new pivot.
		this.widget.rawPivot = pivot;
		this.widget.UpdateAnchors();
	}

	public void UpdateDisplay(BindingDisplayInfo displayInfo) {
		binding1Label.text = displayInfo.overlayText;
		// Each element is hidden when its text or sprite name is null or empty.
		binding1Label.enabled = !string.IsNullOrEmpty(binding1Label.text);

		binding1OverlaySprite.spriteName = displayInfo.overlaySpriteName;
		binding1OverlaySprite.enabled = !string.IsNullOrEmpty(binding1OverlaySprite.spriteName);

		binding1BackgroundSprite.spriteName = displayInfo.backgroundSpriteName;
		binding1BackgroundSprite.enabled = !string.IsNullOrEmpty(binding1BackgroundSprite.spriteName);

		// we no longer are using a 2 binding sprites by default, but a game could still use them, so we branch
		if (binding2Label != null) {
			binding2Label.text = displayInfo.overlayText;
			binding2Label.enabled = displayInfo.isDoubleTap && !string.IsNullOrEmpty(binding2Label.text);
		}

		if( binding2OverlaySprite != null ) {
			binding2OverlaySprite.spriteName = displayInfo.overlaySpriteName;
			binding2OverlaySprite.enabled = displayInfo.isDoubleTap && !string.IsNullOrEmpty(binding2OverlaySprite.spriteName);
		}
		
		if(binding2BackgroundSprite != null) {
			binding2BackgroundSprite.spriteName = displayInfo.backgroundSpriteName;
			binding2BackgroundSprite.enabled = displayInfo.isDoubleTap && !string.IsNullOrEmpty(binding2BackgroundSprite.spriteName);
		}

		// auto-adjust the local positions of the background sprites based on the pivot
		float bindingSpriteSize = this.binding1BackgroundSprite.width;
		// Starts from the current positions so an unsupported pivot leaves the sprites where they
		// are; without a second sprite its position defaults to 0.
		float binding1XPosition = this.binding1BackgroundSprite.transform.localPosition.x;
		float binding2XPosition = this.binding2BackgroundSprite != null ? this.binding2BackgroundSprite.transform.localPosition.x : 0f;

		switch(this.widget.pivot) {
			case UIWidget.Pivot.Left:
				// Left pivot places each sprite's center half a width in from the pivot with a
				// 10-unit margin and a 10-unit gap between sprites; for a width of 40, the sprites
				// go at 30 and 80.
				binding1XPosition = 0.5f * bindingSpriteSize + 10;
				
				if(displayInfo.isDoubleTap) {
					binding2XPosition = 1.5f * bindingSpriteSize + 10 + 10;
				}

				break;
			case UIWidget.Pivot.Center:
				if(displayInfo.isDoubleTap) {
					// Centered double taps are placed symmetrically one width plus gap apart; for
					// a width of 40 they sit at -25 and 25, and a single sprite sits at 0.
					binding1XPosition = -0.5f * (bindingSpriteSize + 10);
					binding2XPosition = 0.5f * (bindingSpriteSize + 10);
				}
				else {
					binding1XPosition = 0f;
				}

				break;
			case UIWidget.Pivot.Right:
				if(displayInfo.isDoubleTap) {
					// Right pivot mirrors the left layout; for a width of 40 a double tap gives
					// -80 and -30, and a single sprite gives -30.
					binding1XPosition = -1.5f * bindingSpriteSize - 10 - 10;
					binding2XPosition = -0.5f * bindingSpriteSize - 10;
				}
				else {
					binding1XPosition = -0.5f * bindingSpriteSize - 10;
				}

				break;
			default:
				Debug.LogError("Unsupported pivot: " + this.widget.pivot, this);
				break;
		}
		
		// Positions are rounded to whole units, and both sprites are laid out using the first
		// sprite's width.
		this.binding1BackgroundSprite.transform.SetLocalX(Mathf.RoundToInt(binding1XPosition));
		if (this.binding2BackgroundSprite != null) {
			this.binding2BackgroundSprite.transform.SetLocalX(Mathf.RoundToInt(binding2XPosition));
		}
	}

	public void Reset() {
	}
}
