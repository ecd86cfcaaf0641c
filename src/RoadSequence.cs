/// <summary>
/// Serializable record of a road name, its map and light types, and an integer sequence.
/// </summary>
[System.Serializable]
public class RoadSequence
{
    public string roadName;
    public RoadMapType roadMapType;
    public RoadLightType lightType;
	public int[] roadSequence;      
}
