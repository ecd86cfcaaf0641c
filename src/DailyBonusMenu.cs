using UnityEngine;

/// <summary>
/// The daily bonus popup (GUIManager holds it among its popups).
/// </summary>
public class DailyBonusMenu : GUIPopup
{
	[SerializeField]
	[Tooltip("Closes the popup")]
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
