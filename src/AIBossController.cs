/*
 * Runs a boss's attack pattern by repeatedly rolling a weighted ability and switching the bike's
 * combat mode and weapon to match it. InitializeAIBoss must run first to cache the actor's
 * components, and ActuateAIBoss then enables the component and makes the first roll. Each roll
 * leads to the next one: ranged and melee abilities hand RandomChangeCurrentState to the weapon as
 * its completion callback, and a summon rerolls after a five-second coroutine. Update can also
 * force a reroll one second after the player has landed enough hits.
 */
using System;
using System.Collections;
using UnityEngine;

public class AIBossController : MonoBehaviour {
    [SerializeField]
    RRSummonerMaster summonerMaster;

    public AbilityData[] abilitys;

    [SerializeField]
    [Header("DEBUG")]
    private float DEBUG_Random;

    [SerializeField]
    private float[] DEBUG_AbilityChance;

    [SerializeField]
    private AbilityData DEBUG_CurrentAbility;

    [HideInInspector]
    public int whenAttackedCountReachedThisValueChangeState;

    private Actor actor;
    private AIBikeController aiBikeController;
    private ActorHealthTracker actorHealthTracker;
    private bool shouldWeChangeToRangedCombat;
    private ActorController inputController;
    private MeleeAndHeadturnRangeDetectionScript meleeRangeDetectionScript;
    private AbilityData currentAbility;

    public bool IsAIBossInitialized { get; private set; }

    /// <summary>
    /// Caches the actor's bike controller, health tracker, input controller and melee detector. A
    /// repeat call is ignored until TeardownAIBossController clears the flag, so the actor cannot
    /// be swapped while it is initialized.
    /// </summary>
    public void InitializeAIBoss(Actor actor) {
        if (this.IsAIBossInitialized) {
            return;
        }
        this.actor = actor;

        aiBikeController = actor.RRAIBikeController;
        actorHealthTracker = actor.RRHealthTracker as ActorHealthTracker;

        IsAIBossInitialized = true;
        shouldWeChangeToRangedCombat = true;
        inputController = actor.RRActorController;

        meleeRangeDetectionScript = aiBikeController.meleeRangeDetectionScript;
    }

    public void TeardownAIBossController() {
        if (!IsAIBossInitialized) {
            return;
        }
        IsAIBossInitialized = false;
    }

    public bool IsAIBossActuated { get; private set; }

    public void ActuateAIBoss() {
        if (IsAIBossActuated) {
            return;
        }
        IsAIBossActuated = true;
        enabled = true;

        // Integer Random.Range excludes its upper bound, so the first forced reroll comes after 3
        // to 6 player hits.
        whenAttackedCountReachedThisValueChangeState = UnityEngine.Random.Range(3, 7);
        RandomChangeCurrentState();
    }

    public void DeactuateAIBoss() {
        if (!IsAIBossActuated) {
            return;
        }
        IsAIBossActuated = false;
        enabled = false;
        // Cancels any pending DelayRandom or SummonerCompleteDelay, so a timed reroll cannot fire
        // after deactivation.
        StopAllCoroutines();
    }

    private void Awake() {
        // Starts the component disabled unless InitializeAIBoss already ran, so Update cannot read
        // the uncached melee detector; ActuateAIBoss turns it back on.
        enabled &= IsAIBossInitialized;
    }


    private void Update() {
        if (meleeRangeDetectionScript.NumberOfTimesAttackedByPlayer >= whenAttackedCountReachedThisValueChangeState) {
            // Raising the threshold in the same frame keeps the check from starting another
            // DelayRandom on every following frame.
            whenAttackedCountReachedThisValueChangeState += UnityEngine.Random.Range(3, 8);
            aiBikeController.percentChanceToDeflectAttack = 100f;

            StartCoroutine(DelayRandom());
        }
    }

    private IEnumerator DelayRandom() {
        yield return new WaitForSeconds(1f);

        RandomChangeCurrentState();
    }


    private void RandomChangeCurrentState() {
        // The integer overload is used here, so the roll is a whole number from 0 to 99 stored as
        // a float.
        float random = UnityEngine.Random.Range(0, 100);
        DEBUG_Random = random;
        float result = 0f;
        float continuousStatic = 0f;
        DEBUG_AbilityChance = new float[abilitys.Length + 1];

        if (currentAbility != null) {
            // The last ability's penalty is shared among the others. For example, with chances
            // 40/40/20 where the first is current and its continuousDecrease is 20, the weights
            // become 20/50/30 and the cumulative bounds are 20, 70 and 100, so a roll of 55 picks
            // the second ability.
            continuousStatic = currentAbility.continuousDecrease / (abilitys.Length-1);
        }

        for (int i = 0; i < abilitys.Length; i++) {
            float abilityChanceStatic = 0f;

            if (abilitys[i] == currentAbility) {
                abilityChanceStatic = abilitys[i].chanceToPerform - abilitys[i].continuousDecrease;
            } else {
                abilityChanceStatic = abilitys[i].chanceToPerform + continuousStatic;
            }

            result += abilityChanceStatic;

            //Debug
            DEBUG_AbilityChance[i+1] = result;

            // If the weights never add up to the roll, the loop ends without a pick and
            // currentAbility keeps its previous value.
            if (random <= result) {
                currentAbility = abilitys[i];
                break;
            }
        }

        //DEBUG
        DEBUG_CurrentAbility = currentAbility;

        // The HeavyTraffic case schedules no follow-up roll, so after it only the hit threshold in
        // Update brings about the next change.
        switch (currentAbility.type ) {
            case AbilityType.Ranged:
                aiBikeController.ChangeToRangedCombat(5);
                SelectWeaponByName(currentAbility.weaponName, false, currentAbility.round, RandomChangeCurrentState);
                break;
            case AbilityType.Melee:
                aiBikeController.ChangeToMeleeCombat();
                SelectWeaponByName(currentAbility.weaponName, true, currentAbility.round, RandomChangeCurrentState);
                break;
            case AbilityType.Summond:
                aiBikeController.ChangeToRangedCombat(5);
                summonerMaster.SummonDynamicObjects();
                StartCoroutine(SummonerCompleteDelay());
                break;
            case AbilityType.HeavyTraffic:
                break;
        }
    }

    private void SelectWeaponByName(string name, bool isMelee, int round = -1, System.Action completeEvent = null) {
        // Takes the first inventory weapon whose WeaponName matches. If none matches, no weapon is
        // changed and no completion callback is registered.
        WeaponBase[] allWeapons = actor.UnchangingElements.myWeaponSelectScript.allWeaponsInInventory;
        WeaponBase selectWeapon = null;

        for (int i = 0; i < allWeapons.Length; i++) {
            if (allWeapons[i].WeaponName == name) {
                selectWeapon = allWeapons[i];

                if(completeEvent != null) {
                    if (isMelee) {
                        // The callback fires once the detector has made round attacks, with a 1.5
                        // s delay for two-handed weapons and 1 s otherwise.
                        meleeRangeDetectionScript.attackCompleteDelay = (selectWeapon as SwingableMeleeWeapon).IsTwoHandedWeapon ? 1.5f : 1f;
                        meleeRangeDetectionScript.attackCount_AIOnly = round;
                        meleeRangeDetectionScript.attackCompleteEvent_AIOnly = completeEvent;
                    } else {
                        AICombatControllerBase aiCombatScript = selectWeapon.GetComponent<AICombatControllerBase>();
                        aiCombatScript.FireRound = round;
                        aiCombatScript.fireCompleteEvent = completeEvent;
                    }
                }
                break;
            }
        }

        // The flag is cleared on every call, so only the named ranged weapon ever leaves it set.
        aiBikeController.IsDroppableExplosiveWeaponSelected = false;

        if(selectWeapon != null) {
            if (isMelee) {
                aiBikeController.IsDroppableExplosiveWeaponSelected = false;
                actor.UnchangingElements.myWeaponSelectScript.ChangeCurrentWeaponSelected((int)WeaponBase.WeaponHUDInventoryLocation.SLOT_ZERO, selectWeapon);
            } else {
                // Hardcoded condition 
                if (name == "PipeBomb_ForBoss") {
                    aiBikeController.IsDroppableExplosiveWeaponSelected = true;
                }
                actor.UnchangingElements.myWeaponSelectScript.ChangeCurrentWeaponSelected((int)WeaponBase.WeaponHUDInventoryLocation.SLOT_ONE, selectWeapon);
            }
        }
    }

    private IEnumerator SummonerCompleteDelay() {
        yield return new WaitForSeconds(5f);

        RandomChangeCurrentState();
    }

    public enum AbilityType {
        Ranged,
        Melee,
        Summond,
        HeavyTraffic,
    }

    [Serializable]
    public class AbilityData {
        public int id;
        public string name;
        public float continuousDecrease;
        public float chanceToPerform;
        public string weaponName;
        public int round;
        public AbilityType type;
    }
}
