using UnityEngine;

/// <summary>
/// The garage panel about the selected bike.
/// </summary>
public class GUIBikeInfoPanel : MonoBehaviour
{
	[SerializeField]
	[Tooltip("Shows and hides the panel")]
	private GUIAnimator guiAnimator;

	[SerializeField]
	[Tooltip("Shows the bike's name")]
	private UILabel bikeNameLabel;

	public GUIAnimator GUIAnimator
	{
		get { return guiAnimator; }
	}

	public void SetDisplayedBike(BikeAttributes bike)
	{
		bikeNameLabel.text = bike.Name;
	}
}
