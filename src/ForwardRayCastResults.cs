/*
 * Holds the results of a fan of forward raycasts: nine slots on each side and one straight ahead,
 * allocated once in the constructor and cleared by NullifyHitInfos, plus what lies directly in
 * front.
 */
using UnityEngine;

[System.Serializable]
public class ForwardRayCastResults {

	public HitInfoResult[] leftHitInfoArray;
	public HitInfoResult[] rightHitInfoArray;
	public HitInfoResult forwardHitInfo;

	public bool DirectInFrontHit;
	public RRCar CarThatIsInFrontOfUs;
	public Collider NonCarColliderThatIsInFrontOfUs;

	public ForwardRayCastResults(){
		leftHitInfoArray = new HitInfoResult[9];
		rightHitInfoArray = new HitInfoResult[9];
		for(int i = 0; i < 9; i++){
			leftHitInfoArray[i] = new HitInfoResult();
		}
		for(int i = 0; i < 9; i++){
			rightHitInfoArray[i] = new HitInfoResult();
		}
		forwardHitInfo = new HitInfoResult();
	}

	/// <summary>
	/// Resets only the hit flags; stored RaycastHit data stays until it is overwritten.
	/// </summary>
	public void NullifyHitInfos(){
		foreach(HitInfoResult result in leftHitInfoArray){
			result.hit = false;
		}
		foreach(HitInfoResult result in rightHitInfoArray){
			result.hit = false;
		}
		forwardHitInfo.hit = false;
	}

}

public class HitInfoResult{

	[SerializeField]
	public RaycastHit	hitInfo;
	public bool			hit;

}
