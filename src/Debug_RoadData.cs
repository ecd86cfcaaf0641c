using UnityEngine;

public class Debug_RoadData : MonoBehaviour {

	public RoadData roadData;

	// Use this for initialization
	void Start () 
	{
		roadData.GenerateRoadNodes(this, true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;

		// Draws a red 0.5-unit sphere per node. Gizmos also draw in edit mode, before Start has
		// run.
		for(int i = 0; i < roadData.nodes.Length; i++)
		{
			Gizmos.DrawSphere(roadData.nodes[i].position, 0.5f);
		}
	}
}
