/*
 * Orders participants by ascending RRRoadPosition for sorting along the road.
 */
using System.Collections.Generic;
public class ParticpantRoadPositionComparer :IComparer<Participant>
{
    public ParticpantRoadPositionComparer()
    {
    }

    public int Compare(Participant x, Participant y)
    {
        return x.RRRoadPosition.CompareTo(y.RRRoadPosition);
    }

}
