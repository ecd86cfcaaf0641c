using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This summoner simply 'summons' all of its participants at scene-load and leaves them there.
/// The point, for example, in the scene named RRLevel_9__CinematicScene, is to summon a set of characters that will always just stand still, and provide that kind of backdrop.
/// </summary>
public class RRStaticSummoner : RRSummonerBase
{

    /// <summary>
    /// Waits timeBetweenSummons even after the last participant, which only delays the end of the
    /// coroutine.
    /// </summary>
    protected override IEnumerator Activate_Coroutine()
    {
        for (int i = 0; i < Participants.Count; i++)
        {
            ActivateAndActuateParticipant(Participants[i]);
            yield return new WaitForSeconds(timeBetweenSummons);
        }
    }
}
