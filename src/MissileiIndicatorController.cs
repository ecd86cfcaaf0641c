/*
 * Places a downward-facing marker over an AI bike's lateral spot, 3 units ahead along the road and
 * 5 up. It stays idle until InitializeInidicator runs, and it stops moving once the target is gone
 * or knocked off its bike.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;
using BradaNo.Serialize;
using DG.Tweening;

public class MissileiIndicatorController : MonoBehaviour {
	public bool IsIndicatorInitialized { get; private set; }
	private float horizontalOffset;
	Vector3 rightDirection;
	private Actor targetActor;
	RoadNode targetNode;
	public void InitializeInidicator(Actor targetActor) {
		if(IsIndicatorInitialized) {
			return;
		}
		this.targetActor=targetActor;
		IsIndicatorInitialized = true;

		// The sign comes from which side of the road the AI rides: left side at distance 2 gives
		// -2 along the road's right vector.
		horizontalOffset = (targetActor.RRAIBikeController.toRightOfRoad ? 1 : -1) * targetActor.RRAIBikeController.distanceFromCenterOfRoad;
		enabled = true;
		transform.eulerAngles=new Vector3(90,0,0);
	}
	public void TeardownIndicator() {
		if(!IsIndicatorInitialized) {
			return;
		}
		IsIndicatorInitialized = false;
	}
	void Awake() {
		enabled &= IsIndicatorInitialized;
	}

	void Update() {
		if(targetActor==null||targetActor.RRBike.IsKnockedOffBike)
		{
			return;
		}
		targetNode = Manager<SceneManager>.Instance.mainRoad.nodes[targetActor.RRRoadPosition.NextNodeIndex];
		Vector3 currentNearestPoint = Pathfinding.Mathfx.NearestPoint(targetActor.RRRoadPosition.PrevNodePosition,targetActor.RRRoadPosition.ProjectedPosition,targetActor.VehicleTransform.position);

		rightDirection = Vector3.Cross(targetNode.direction,-targetNode.normal);
		transform.position = currentNearestPoint + targetNode.direction  * 3 + (horizontalOffset *rightDirection) + Vector3.up * 5;
	}
}
