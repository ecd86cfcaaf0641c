/// <summary>
/// Where and when one participant finished a race. Results loaded from a save have no participant.
/// </summary>
public class RaceResult
{
	public readonly Participant participant;
	public readonly int finishPosition;
	public readonly float finishTime;

	public RaceResult(Participant participant, int finishPosition, float finishTime)
	{
		this.participant = participant;
		this.finishPosition = finishPosition;
		this.finishTime = finishTime;
	}
}
