/*
 * Keeps a downward-facing marker hovering over a lane just ahead of a target actor. Initialization
 * turns a lane index into a sideways offset, and Update places the marker each frame from the
 * actor's road segment.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;
using BradaNo.Serialize;
using DG.Tweening;


public class GrenadeIndicatorController : MonoBehaviour {
	public bool IsIndicatorInitialized { get; private set; }
	private Actor targetActor;
	int laneIndex;
	Vector3 rightDirection;
	RoadNode targetNode;
	RoadNode[] nodes;
	float laneOffSet;
	public void InitializeIndicator(Actor targetActor,int laneIndex) {

		if(IsIndicatorInitialized) {
			return;
		}
		this.targetActor=targetActor;
		this.laneIndex=laneIndex;
		// Indices 0 to 2 map to left offsets 2, 1, 0 negated, so lane 0 uses -leftLaneOffsets[2].
		// Indices 3 and 4 map to right offsets 0 and 1, and higher indices leave the offset at 0.
		if(laneIndex<=2){
			laneOffSet=-Manager<SceneManager>.Instance.mainRoad.leftLaneOffsets[2-laneIndex];
		}
		else if(laneIndex<=4){
			laneOffSet=Manager<SceneManager>.Instance.mainRoad.rightLaneOffsets[laneIndex-3];
		}
		enabled = true;
		transform.eulerAngles=new Vector3(90,0,0);
		IsIndicatorInitialized = true;
	}
	void Awake() {
		enabled &= IsIndicatorInitialized;
	}

	void Update() {
		targetNode = Manager<SceneManager>.Instance.mainRoad.nodes[targetActor.RRRoadPosition.NextNodeIndex];
		Vector3 currentNearestPoint = Pathfinding.Mathfx.NearestPoint(targetActor.RRRoadPosition.PrevNodePosition,targetActor.RRRoadPosition.NextNodePosition,targetActor.VehicleTransform.position);
		
		rightDirection = Vector3.Cross(targetNode.direction,-targetNode.normal);
		transform.position = currentNearestPoint + targetNode.direction  * 3 + (laneOffSet *rightDirection) + Vector3.up * 5;
	}
}
