/*
 * Asset holding road segment prefabs for the desert and urban themes: a list of general segments
 * plus named transition pieces for each theme, all assigned in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadSegementDataContainer : ScriptableObject
{
    /// <summary>
    /// Any field left unassigned in the inspector stays null.
    /// </summary>
    public List<GameObject> DesertSegement;

    //desert all single and double

    public GameObject Desert_T_Straight_ForwardToUp;
    public GameObject Desert_T_Straight_ForwardToDown;
    public GameObject Desert_T_Straight_UpToForward;
    public GameObject Desert_T_Straight_DownToForward;
    public GameObject Desert_T_Turn_Right_UpToForward;
    public GameObject Desert_T_Turn_Right_DownToForward;
    public GameObject Desert_T_Turn_Left_UpToForward;
    public GameObject Desert_T_Turn_Left_DownToForward;
    public GameObject Desert_T_Tunnel_Enter;

    /// <summary>
    /// The urban entries mirror the desert set, with a slum entry in place of the tunnel entry.
    /// </summary>
    public List<GameObject> UrbanSegement;

    public GameObject Urban_T_Straight_ForwardToUp;
    public GameObject Urban_T_Straight_ForwardToDown;
    public GameObject Urban_T_Straight_UpToForward;
    public GameObject Urban_T_Straight_DownToForward;
    public GameObject Urban_T_Turn_Right_UpToForward;
    public GameObject Urban_T_Turn_Right_DownToForward;
    public GameObject Urban_T_Turn_Left_UpToForward;
    public GameObject Urban_T_Turn_Left_DownToForward;
    public GameObject Urban_T_Slum_Enter;
}
