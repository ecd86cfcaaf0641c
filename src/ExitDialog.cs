using UnityEngine;

/// <summary>
/// Asks whether to quit the game (back on the main menu).
/// </summary>
public class ExitDialog : GUIPopup
{
	[SerializeField]
	[Tooltip("Quits the game")]
	private GUIInteractable quitButton;

	[SerializeField]
	[Tooltip("Closes the dialog")]
	private GUIInteractable cancelButton;

	protected override void AttemptInitializeGUIPopup()
	{
		base.AttemptInitializeGUIPopup();
		quitButton.onClick = Application.Quit;
		cancelButton.onClick = () => HideGUIPopup();
	}

	public void Show()
	{
		ShowInternal(null, SystemInputOnly, false);
	}
}
