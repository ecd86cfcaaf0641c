using UnityEngine;

/// <summary>
/// The credits, opened from the options.
/// </summary>
public class CreditDialog : GUIPopup
{
	[SerializeField]
	[Tooltip("Closes the credits")]
	private GUIInteractable closeButton;

	protected override void AttemptInitializeGUIPopup()
	{
		base.AttemptInitializeGUIPopup();
		closeButton.onClick = () => HideGUIPopup();
	}

	public void Show()
	{
		ShowInternal(null, SystemInputOnly, false);
	}
}
