/*
 * Holds a mission's type plus target and reward for easy, normal and hard; ToString shows only the
 * easy pair.
 */
using UnityEngine;

public class MissionData 
{
	public int missionID = 0;

	public MissionTypeProxy missionType;
	public int easyTarget;
	public int easyReward;

	public int normalTarget;
	public int normalReward;

	public int hardTarget;
	public int hardReward;

	public override string ToString()
	{
		return missionID+"-"+missionType+"-"+easyTarget+"-"+easyReward;
	}
}
