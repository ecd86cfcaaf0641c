/*
 * Places optional side objects and stretches an optional width object so the finish line spans the
 * road's base width plus a margin.
 */
using UnityEngine;
using DG.Tweening;
using BradaNo.Tools;
using Random = UnityEngine.Random;

public class MissionFinishLine : MonoBehaviour {
	[Tooltip("Optional")]
	[SerializeField] private Transform leftSideParent;
	[Tooltip("Optional")]
	[SerializeField] private Transform rightSideParent;
	[Tooltip("Optional")]
	[SerializeField] private Transform scaleToWidthParent;
	public MissionEndZone endZone;
	[Range(0, 10)] [SerializeField] private float distanceFromRoadEdge = 3;

	public void ScaleToRoad(RoadData roadData) {
		// Offset from centre: a base width of 10 with margin 3 gives x = 13, sides at -13 and 13,
		// and width scale 26.
		var x = roadData.baseRoadWidth + this.distanceFromRoadEdge;
		if (leftSideParent != null) {
			leftSideParent.SetLocalX(-x);
		}
		if (rightSideParent != null) {
			rightSideParent.SetLocalX(x);
		}
		if (scaleToWidthParent != null) {
			// localScale is a struct copy, so it is edited and then assigned back. Only x changes.
			var scale = scaleToWidthParent.localScale;
			scale.x = 2 * x;
			scaleToWidthParent.localScale = scale;
		}
	}
}
