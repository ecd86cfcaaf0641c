using System;

/// <summary>
/// The health tracker of an RRAdvancedCar. Besides what every car's tracker does, it tells everyone
/// listening (the AI's target finder zones) when an advanced car dies and who killed it.
/// </summary>
public class AdvancedCarHealthTracker : CarHealthTracker
{
	public static event Action<RRAdvancedCar, Actor> AdvancedCarDied_Event;

	protected override void CarDied(Actor lastAttacker)
	{
		base.CarDied(lastAttacker);

		RRAdvancedCar advancedCar = AssociatedParticipant as RRAdvancedCar;
		if (advancedCar != null && AdvancedCarDied_Event != null)
		{
			AdvancedCarDied_Event(advancedCar, ActorWhoKilledUs);
		}
	}
}
