/*
 * Each frame, advances each listed particle helper's alpha, emission, intensity and range, but
 * only for the properties whose vary flag is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fire : MonoBehaviour 
{
	public List<ParticleHelper> particles ;
	
	void Update () 
	{
		foreach(ParticleHelper p in particles)
		{
			if(p.varyAlpha)
				p.IncreaseAlpha();
			
			if(p.varyEmission)
				p.IncreaseEmission();
			
			if(p.varyIntensity)
				p.IncreaseIntensity();
			
			if(p.varyRange)
				p.IncreaseRange();
		}
	}
}
