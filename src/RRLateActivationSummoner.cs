using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This summoner type "summons" and actuates its participants on Scene.Load. The Actuation portion of the participants takes
/// about 1.1ms of setup time per participant. That's acceptable at Scene.Load but too slow during gameplay. 
/// 
/// Annotations had not been setup for RR, and so this should only really be used for debugging purposes now, and 
/// preferrably before the annotation system is fully implemented.
/// </summary>
public class RRLateActivationSummoner : RRSummonerBase
{
    /// <summary>
    /// Participants are turned back on at initialization, after the base class deactivates them, so
    /// their load-time setup happens before gameplay.
    /// </summary>
    protected override void AttemptRRInitializeSummoner()
    {
        base.AttemptRRInitializeSummoner();

        for (int i = 0, cnt = Participants.Count; i < cnt; i++)
        {
            Participants[i].gameObject.SetActive(true);
        }
    }

    protected override IEnumerator Activate_Coroutine()
    {
        // Actuates all participants in one frame with no spacing between them.
        for (int i = 0, cnt = Participants.Count; i < cnt; i++)
        {
            ActivateAndActuateParticipant(Participants[i]);
        }

        yield break;
    }
}
