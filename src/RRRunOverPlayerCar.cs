/*
 * Adds a 0-to-1 speed fraction, and on Start only logs an error if the AI controller's object
 * lacks the run-over-target controller.
 */
using System;
using UnityEngine;

public class RRRunOverPlayerCar : RRAdvancedCar
{
	[Range(0.0f, 1.0f)]
	public float maxSpeedPercentage = 0.5f;

	private void Start()
	{
		if (!thisCar.AIController.GetComponent<RRAdvancedCarRunOverTargetAIController>())
		{
			Debug.LogError("OUR RUN-OVER-PLAYER-CAR DOES NOT HAVE THE APPROPRIATE AI PREFAB FOR THIS TYPE OF CAR!!!", gameObject);
		}
	}
}//end RRRunOverPlayerCar class
