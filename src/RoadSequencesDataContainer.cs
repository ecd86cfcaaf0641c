/*
 * Asset with separate lists of road sequences for the desert and urban themes, empty by default.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadSequencesDataContainer : ScriptableObject
{
    public List<RoadSequence> desertRoadSequenceList = new List<RoadSequence>();
    public List<RoadSequence> urbanRoadSequenceList = new List<RoadSequence>();
}
