using UnityEngine;

/// <summary>
/// Sits on the root of each motorbike model prefab: its display name, unlock info, where the rider
/// sits and where his hands and feet go, and its blob shadow. The Actor instantiates the model and
/// hands it to its Bike.
/// </summary>
public class BikeAttributes : MonoBehaviour
{
	[SerializeField]
	[Tooltip("If this bike becomes selectable, this name will appear in the GUI. Saves also key the bike by this name.")]
	private string bikeName;
	public string Name { get { return bikeName; } }

	[Tooltip("The unlock price and upgrade steps of this bike.")]
	public RiderAdditionalInfo bikeAdditionalInfo;

	[Tooltip("The rider is parented to the bike model and snapped to this point.")]
	public Transform riderPivotPosition;

	[Header("Rider IK Targets")]
	[Tooltip("Where the rider's right hand holds the handlebar.")]
	public Transform IK_TargetRightHand;
	[Tooltip("Where the rider's left hand holds the handlebar.")]
	public Transform IK_TargetLeftHand;
	[Tooltip("Where the rider's right foot rests.")]
	public Transform IK_TargetRightFoot;
	[Tooltip("Where the rider's left foot rests.")]
	public Transform IK_TargetLeftFoot;

	[Tooltip("The blob shadow under the bike. The Actor moves it out of the model so it stays on the ground when the bike crashes.")]
	public Transform blobShadow;

	[System.NonSerialized]
	public Actor associatedActor;
}
