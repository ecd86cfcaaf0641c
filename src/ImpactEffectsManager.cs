/*
 * Turns collision reports into visual and audio feedback, and drives a short hit-pause by lowering
 * Time.timeScale. CreateImpactEffect matches the two substance tags in the order given and
 * forwards to GenerateGraphicEffect. GenerateGraphicEffect drops effects that are off screen or
 * over the per-second quota, spawns the prefab from the RRSpawnPool, scales it by impact velocity
 * and parents it to the hit object. Vehicle impacts also play a random sound whose volume is
 * scaled by velocity and later restored by a coroutine. DoImpactPause and ImpactSlowMoForFinalKill
 * share the slow-motion flag and the saved time scale, so the final-kill call stops any running
 * pause from restoring the old speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpactEffectsManager : Manager<ImpactEffectsManager>
{
    #region VARIABLES
    [Tooltip("Blood splatter impact effect prefab")]
    public GameObject bloodSplatterPrefab;
    [Tooltip("The impact effect that happens when a shotgun blast hits something made of metal.")]
    public GameObject impactBulletOnMetal;
    [Tooltip("The impact effect that happens when a shotgun blast hits a normal dirt terrain.")]
    public GameObject impactBulletOnDirt;
    [Tooltip("The impact effect that happens when a shotgun blast hits concrete, such as the road.")]
    public GameObject impactBulletOnConcrete;
    [Tooltip("The impact effect that happens when a grappling hook hits concrete, such as the road.")]
    public GameObject impactBigBulletOnConcrete;
    [Tooltip("The sparks and lens flair impact effect prefab for metal on metal melee collisions.")]
    public GameObject impactSparksPrefab;
    [Tooltip("The spark effect that we get on certain impacts, like those involving vehicles")]
    public GameObject impactBigSparkPrefab;
    [Header("MISC")]
    public GameObject unlockBikeAndRider;
    public GameObject upgradeBikeAndRider;
    /// <summary>
    /// NonSerialized, so it is not kept from the Inspector and starts false each run; while it is
    /// true, DoImpactPause does nothing.
    /// </summary>
    [System.NonSerialized]
    public bool skipImpactPauseBecauseSplitscreen = false;

    [Header("Audio")]
    [Tooltip("One of these audio sources will be randomly chosen when we hit a vehicle with another vehicle.")]
    public AudioSource[] vehicleOnVehicleSounds;
    // Volume each source had before its current scaled playback, until it is restored.
    Dictionary<AudioSource, float> originalImpactVolumes = new Dictionary<AudioSource, float>();
    
    #region IMPACT SLOW MO
    /// <summary>
    /// True while an ImpactSlowMo coroutine owns Time.timeScale; an overlapping pause sees it and
    /// keeps the first saved scale instead of saving 0.1.
    /// </summary>
    bool bCurrentlyInImpactSlowMo = false;
    /// <summary>
    /// Scale put back when the pause ends; it is -1 only until the first pause stores a real value.
    /// </summary>
    float timeScaleBeforeImpactSlowMo = -1;
    #endregion
    #endregion
    #region DEBUGGING
    /// <summary>
    /// Counts effects that passed every filter in GenerateGraphicEffect, while
    /// DEBUGattemptedImpactEffects counts every CreateImpactEffect call, including ones with null
    /// tags.
    /// </summary>
    public int DEBUGactualEffectsGenerated = 0;
    public int DEBUGattemptedImpactEffects = 0;
    /// <summary>
    /// Window state for GraphicEffectPerSecondQuotaReached: the count so far and the whole-second
    /// Time.time at which the current window began.
    /// </summary>
    int graphicEffectsGeneratedInThisSecond = 0;
    float startMomentOfCurrentSecondForGraphicEffectQuota = 0;
    #endregion


    public void CreateUnlockEffect(Vector3 effectlocation, Quaternion effectRotation)
    {
        // Spawned through the shared RRSpawnPool and then started explicitly with Play.
        GameObject unlockEffect = Manager<RRSpawnPool>.Instance.Spawn(unlockBikeAndRider, effectlocation, effectRotation) as GameObject;
        unlockEffect.GetComponent<ParticleSystem>().Play();
    }

    public void CreateUpgradeEffect(Vector3 effectlocation, Quaternion effectRotation)
    {
        // Plays the upgrade GUI sound before spawning the same kind of pooled particle effect as
        // CreateUnlockEffect.
        GUIManager.PlayGUISound(GUIManager.UpgradeClip, 1, 1);
        GameObject upgradeEffect = Manager<RRSpawnPool>.Instance.Spawn(upgradeBikeAndRider, effectlocation, effectRotation) as GameObject;
        upgradeEffect.GetComponent<ParticleSystem>().Play();
    }

    #region IMPACT EFFECTS
    public void CreateImpactEffect(TAGSubstance substanceTag1, TAGSubstance substanceTag2, Transform thingEffectShouldStickTo, Vector3 effectLocation, Quaternion effectRotation)
    {
        // Without a measured velocity a very large value is passed, so any EffectModulator on a
        // spawned effect receives a strength far above that of measured impacts.
        CreateImpactEffect(substanceTag1, substanceTag2, thingEffectShouldStickTo, effectLocation, effectRotation, 10000000000);
    }

    public void CreateImpactEffect(TAGSubstance substanceTag1, TAGSubstance substanceTag2,Transform thingEffectShouldStickTo, Vector3 effectLocation, Quaternion effectRotation, float impactVelocity)
    {
        DEBUGattemptedImpactEffects++;

        // With either tag null nothing is spawned, but the attempt has already been counted above.
        if (substanceTag1 == null || substanceTag2 == null) return;

        // Pairs are matched only in the order given: substanceTag1 picks the branch and
        // substanceTag2 the target. A vehicle tag first and a fence second makes sparks, but a
        // fence first and a vehicle second makes nothing. The first matching branch wins, and any
        // pair not listed is ignored.
        if (substanceTag1 is TAGSubstanceMetalBlunt)
        {
            if (substanceTag2 is TAGSubstanceSkull)
            {
                // Hits on a skull pass true, so blood bypasses the per-second quota, though it is
                // still skipped when off camera.
                this.GenerateGraphicEffect(bloodSplatterPrefab, thingEffectShouldStickTo, effectLocation, effectRotation, impactVelocity, true);
            }
        }
        else if (substanceTag1 is TAGSubstanceMetalSharp)
        {
            if (substanceTag2 is TAGSubstanceSkull)
            {
                this.GenerateGraphicEffect(bloodSplatterPrefab, thingEffectShouldStickTo, effectLocation, effectRotation, impactVelocity, true);
            }
        }
        else if (substanceTag1 is TAGSubstanceSharpAndHeavy)
        {
            if (substanceTag2 is TAGSubstanceSkull)
            {
                this.GenerateGraphicEffect(bloodSplatterPrefab, thingEffectShouldStickTo, effectLocation, effectRotation, impactVelocity, true);
            }
        }
        else if (substanceTag1 is TAGSubstanceAbstractProjectile)
        {
            // Among projectile tags only bullets have effects; other projectile types fall through
            // with nothing spawned.
            if (substanceTag1 is TAGSubstanceBullet)
            {
                if (substanceTag2 is TAGSubstanceDirtyRoad)
                {
                    // Bullet effects on road and metal use the overload without velocity, so their
                    // modulator strength is the fixed 100000000 default.
                    this.GenerateGraphicEffect(impactBulletOnConcrete, thingEffectShouldStickTo, effectLocation, effectRotation, true);
                }
                else if (substanceTag2 is TAGSubstanceMetalVehicle)
                {
                    this.GenerateGraphicEffect(impactBulletOnMetal, thingEffectShouldStickTo, effectLocation, effectRotation, true);
                }
                else if (substanceTag2 is TAGSubstanceSkull)
                {
                    this.GenerateGraphicEffect(bloodSplatterPrefab, thingEffectShouldStickTo, effectLocation, effectRotation, impactVelocity, true);
                }
            }
        }
        else if (substanceTag1 is TAGSubstanceMetalVehicle)
        {
            if (substanceTag2 is TAGSubstanceMetalVehicle)
            {
                // Vehicle sparks pass false, so among the calls here only they are limited by the
                // eight-per-second quota; the sound on the next line still plays when the sparks
                // are dropped.
                this.GenerateGraphicEffect(impactBigSparkPrefab, thingEffectShouldStickTo, effectLocation, effectRotation, impactVelocity, false);
                // 50 is the velocity at which the sound reaches its stored volume; see
                // PlayImpactAudioWithSpecificVolume.
                PlayImpactAudioWithSpecificVolume(vehicleOnVehicleSounds, effectLocation, impactVelocity, 50f);
            }
            else if (substanceTag2 is TAGSubstanceFence)
            {
                this.GenerateGraphicEffect(impactBigSparkPrefab, thingEffectShouldStickTo, effectLocation, effectRotation, impactVelocity, false);
                PlayImpactAudioWithSpecificVolume(vehicleOnVehicleSounds, effectLocation, impactVelocity, 50f);
            }
        }
    }
    #endregion
    #region IMPACT EFFECT HELPER FUNCTIONS
    /// <summary>
    /// Checks the per second quota and all that.
    /// </summary>
    void GenerateGraphicEffect(GameObject effectPrefab, Transform thingEffectShouldStickTo, Vector3 effectLocation, Quaternion effectRotation, bool ignoreEffectQuota = false)
    {
        // Forwards with a fixed strength of 100000000 for effects that have no velocity.
        GenerateGraphicEffect(effectPrefab,  thingEffectShouldStickTo,  effectLocation,  effectRotation, 100000000, ignoreEffectQuota);
    }

    /// <summary>
    /// Checks the per second quota and all that.
    /// </summary>
    void GenerateGraphicEffect(GameObject effectPrefab, Transform thingEffectShouldStickTo, Vector3 effectLocation, Quaternion effectRotation, float impactVelocity, bool ignoreEffectQuota = false)
    {
        // Order matters: the camera test runs before the quota check, so off-screen effects return
        // early without using up the quota, and a null prefab returns before either.
        if (effectPrefab == null || CheckIfInViewOfCamera(effectLocation) == false || (ignoreEffectQuota == false && this.GraphicEffectPerSecondQuotaReached())) return;
        DEBUGactualEffectsGenerated++;

        GameObject impactEffect = Manager<RRSpawnPool>.Instance.Spawn(effectPrefab, effectLocation, effectRotation) as GameObject;
        EffectModulator modulator = impactEffect.GetComponent<EffectModulator>();
        if (modulator != null)
        {
            // The raw impact velocity is passed; how it maps to the effect is up to
            // EffectModulator.
            modulator.SetEffectStrength(impactVelocity);
        }

        // If the hit collider reports an associated Rigidbody, the effect follows that body's
        // transform rather than the hit transform.
        ColliderScript colliderScript = thingEffectShouldStickTo.GetComponent<ColliderScript>();
        if (colliderScript != null && colliderScript.associatedRigidbody != null)
        {
            impactEffect.transform.SetParent(colliderScript.associatedRigidbody.transform);
            ParticleSystem particleSystem = impactEffect.GetComponent<ParticleSystem>();
            if (particleSystem == null)
            {
                // An effect without a root ParticleSystem stays spawned and parented but is not
                // started here.
                return;
            }
            particleSystem.Play();
        }
        else
        {
            // Otherwise the effect is parented straight to the hit transform so it moves with it.
            impactEffect.transform.parent = thingEffectShouldStickTo;

            ParticleSystem particleSystem = impactEffect.GetComponent<ParticleSystem>();
            if (particleSystem == null)
            {
                return;
            }
            particleSystem.Play();
        }
    }

    bool CheckIfInViewOfCamera(Vector3 positionToCheck)
    {
        RRPlayer currPlayerGO = GameMode.Current.Player;
        // WorldToViewportPoint gives x and y from 0 to 1 across the player's camera view, and z as
        // distance in world units in front of the camera.
        Vector3 cameraSpaceLoc = currPlayerGO.rrCamera.Camera.WorldToViewportPoint(positionToCheck);
        // Allows a 10% margin past each screen edge, so an impact at viewport x = 1.05 still
        // counts as visible; depth must lie between -50 and 350 units.
        if (cameraSpaceLoc.x < 1.1f && cameraSpaceLoc.x > -0.1f && cameraSpaceLoc.y < 1.1f && cameraSpaceLoc.y > -0.1f && cameraSpaceLoc.z < 350 && cameraSpaceLoc.z > -50)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Allows eight effects per whole second of Time.time. At 3.2 s the first call opens window 3
    /// with count 1, the next seven calls raise it to 8 and return false, and any further call
    /// returns true until Time.time reaches 4.0.
    /// </summary>
    bool GraphicEffectPerSecondQuotaReached()
    {
        //reset the stat for the current second if 1 second has gone past
        if (Mathf.Floor(Time.time) > startMomentOfCurrentSecondForGraphicEffectQuota)
        {
            startMomentOfCurrentSecondForGraphicEffectQuota = Mathf.Floor(Time.time);
            // Starts at 1 because this call is allowed and counts as the first effect of the new
            // second.
            graphicEffectsGeneratedInThisSecond = 1;
            return false;
        }
        else if (graphicEffectsGeneratedInThisSecond< 8)
        {
            graphicEffectsGeneratedInThisSecond++;
            return false;
        }
        else
        {
            return true;
        }
    }

    #endregion

    #region AUDIO
    public void EnsureImpaceSoundsAre3dAtPlaythoughEnd()
    {
    }
    #endregion
    #region impact pause
    /// <summary>
    /// Runs the pause as a coroutine on this manager, so it spans several frames.
    /// </summary>
    public void DoImpactPause(float delayBeforePause, float pauseTime)
    {
        if (skipImpactPauseBecauseSplitscreen == false)
        {
            StartCoroutine(ImpactSlowMo(delayBeforePause, pauseTime));
        }
    }

    /// <summary>
    /// This is a special case of impactslowmo that is designed for when we do the last kill to join the parts of the bike back up.
    /// It guarentees an infinite slow mo, meaning that nothing can turn it off, and also it does not change the time scale
    /// back to what it was before when the slowmo ends, because the slowmo will never actually end.
    /// </summary>
    public void ImpactSlowMoForFinalKill()
    {
        // Clearing the flag makes any ImpactSlowMo still waiting skip its restore step, so the 0.3
        // scale set next stays in place.
        bCurrentlyInImpactSlowMo = false;
        Time.timeScale = .3f; //no reset to original value this time!
    }

    System.Collections.IEnumerator ImpactSlowMo(float delayBeforeSlowMo, float slowMoDuration)
    {
        if(delayBeforeSlowMo>0)
        {
            // WaitForSeconds runs on scaled time, so this delay stretches if the game is already
            // slowed.
            yield return new WaitForSeconds(delayBeforeSlowMo);
        }
        if (bCurrentlyInImpactSlowMo == false)
        {
            // Only the first of overlapping pauses saves the scale; a later one would otherwise
            // save 0.1 and restore to slow motion.
            timeScaleBeforeImpactSlowMo = Time.timeScale;
        }
        bCurrentlyInImpactSlowMo = true;
        Time.timeScale = .1f;
        // Timed with realtimeSinceStartup because scaled time runs at a tenth of normal speed
        // here; a duration of 0.2 lasts 0.2 real seconds.
        float momentSlowMoStarted = Time.realtimeSinceStartup;
        slowMoDuration *= 1;
        while (Time.realtimeSinceStartup < momentSlowMoStarted + slowMoDuration)
        {
            yield return null;
        }
        // With overlapping pauses the first to finish restores the scale and clears the flag, so
        // the other one ends without changing it again.
        if (bCurrentlyInImpactSlowMo == true)
        {
            Time.timeScale = timeScaleBeforeImpactSlowMo;
            bCurrentlyInImpactSlowMo = false;
        }
        yield break;
    }
    #endregion

    /// <summary>
    /// Picks a random source and scales its volume by velocity. With a stored volume of 0.8,
    /// velocity 25 and a max of 50, the result is 0.01 + 0.8 × 25 / 50 = 0.41, and velocity 50
    /// gives 0.81. Nothing happens if ChooseRandomAudioSource returns null.
    /// </summary>
    void PlayImpactAudioWithSpecificVolume(AudioSource[] audioSourceArray, Vector3 soundLocation, float impactVelocity, float impactVelocityForMaxVolume)
    {
        AudioSource currAudioSource = RRUtility.ChooseRandomAudioSource(audioSourceArray);

        if (currAudioSource != null)
        {
            float originalVolume;
            // The first stored volume is reused while the source is still scaled, so replaying it
            // quickly does not take an already scaled volume as the original.
            if (!originalImpactVolumes.TryGetValue(currAudioSource, out originalVolume))
            {
                originalVolume = currAudioSource.volume;
                originalImpactVolumes[currAudioSource] = originalVolume;
            }
            currAudioSource.volume = (.01f + ((originalVolume * impactVelocity) / (impactVelocityForMaxVolume)));
            Debug.Log(currAudioSource.volume);
            currAudioSource.RRPlay();
            // The volume is restored only after playback ends; see ResetAudioSourceVolume.
            StartCoroutine(ResetAudioSourceVolume(currAudioSource, originalVolume));
        }
    }

    System.Collections.IEnumerator ResetAudioSourceVolume(AudioSource myAudioSource, float resetVolume)
    {
        // Checks once per frame until the source stops, then restores the volume and drops the
        // entry so the next impact reads the source's volume afresh.
        while (myAudioSource.isPlaying)
        {
            yield return null;
        }

        myAudioSource.volume = resetVolume;
        originalImpactVolumes.Remove(myAudioSource);
        yield break;
    }
}
