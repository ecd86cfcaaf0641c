/*
 * Keeps an actor's weapons in a 16-entry array mirrored by four HUD slot lists, and handles
 * acquiring, selecting, drawing, holstering, dropping and destroying them.
 * InitializeWeaponSelector must bind the actor first, because most methods read it without a null
 * check; ActuateWeaponSelector then turns on input polling and makes the first selection for
 * players. AcquireNewWeapon spawns a pooled instance, appends it to a slot list and rebuilds the
 * array from the lists in slot order. ChangeCurrentWeaponSelected shuts down the previous weapon
 * and wires the new one into the combat controllers, camera and detection zone. Drops run
 * coroutines that release the physical object and destroy the weapon once it is off camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SGF;

/// <summary>
/// Script that will be placed on the actor to allow actor to manipulate weapons on bike. 
/// Contains functions for changing weapons that need placement to do animations and gui updates.
/// </summary>

public class WeaponSelector : MonoBehaviour
{
    /// <summary>
    /// Size of allWeaponsInInventory. The rebuild in AcquireNewWeapon copies every slot-list entry
    /// into the array in sequence, so the four lists together must hold at most this many weapons
    /// or the copy runs past the end.
    /// </summary>
    public const int MaxWeaponCount = 16;
    const int MaxWeaponsInAnyOneHUDPosition = 4;

    /// <summary>
    /// Seconds ShutDownWeapon_Permanently waits after shutting a weapon down before its first
    /// off-camera check, and again between later checks.
    /// </summary>
    private const float TimeToWaitAfterWeaponShutDownToDestroy = 3.0f;

    /// <summary>
    /// Disabled and emptied of targets on deactuation. ChangeCurrentWeaponSelected turns its
    /// GameObject and component on only while a shootable weapon is selected.
    /// </summary>
    [Tooltip("The triggerzone used for AI's with guns to detect targets that are within its weapon range.")]
    public AIProjectileTargetFinderZone DetectZoneForAIProjectileWeapons;
    /// <summary>
    /// Acquired weapons are moved to this pose before being parented under the selector. When it is
    /// unassigned they stay where the pool spawned them and a warning is logged.
    /// </summary>
    [SerializeField][Tooltip("When weapons are instantiated, they'll be here. Their child trigger boxes will therefore be in the correct location for doing melee attacks.")]
    Transform weaponStandardTransform;

    /// <summary>
    /// Played by PlayCurrentWeaponSelectedSound, for players only and only when sound effects are
    /// on.
    /// </summary>
    [SerializeField] AudioSource WeaponSelectAudioSource;

    /// <summary>
    /// Set by InitializeWeaponSelector and cleared by TeardownWeaponSelector. Update,
    /// ActuateWeaponSelector and the selection methods read it without a check, so they need an
    /// initialized selector; holstering and dropping test it for null first.
    /// </summary>
    Actor associatedActor;

    /// <summary>
    /// False until the first SelectWeaponToStartMissionWith call, which uses it to run
    /// SelectInitialWeapon once. Nothing in this class sets it back, so every later call reselects
    /// the remembered slot instead.
    /// </summary>
    bool selectedInitialWeaponOnFirstSceneStartup;

    /// <summary>
    /// HUD slot lists. Element 0 of a list is the weapon brought out when that slot is selected,
    /// and selecting the slot that is already current rotates its list.
    /// </summary>
    public List<WeaponBase> slotZeroWeaponsList;
    public List<WeaponBase> slotOneWeaponsList;
    public List<WeaponBase> slotTwoWeaponsList;
    public List<WeaponBase> slotThreeWeaponsList;

    [NonSerialized] public RiderAttributes riderAttributes;
    /// <summary>
    /// Not serialized, so they must be assigned from outside before a weapon is drawn.
    /// MakePhysicalWeaponKinematicAndPutInRightHand reads both of them.
    /// </summary>
    [NonSerialized] public Transform leftHandWeaponTransform;
    [NonSerialized] public Transform rightHandWeaponTransform;

    /// <summary>
    /// Drives the aim toggle and the draw animations. It is read on every weapon change by a player
    /// and when a projectile weapon is disarmed.
    /// </summary>
    [NonSerialized] public RiderAnimScript riderAnimationScript;

    /// <summary>
    /// Set by ChangeCurrentWeaponSelected. Disarmed sets it to null, and so does
    /// ShutdownWeaponUnifiedBehavior when the shut-down weapon is this one and a
    /// GeneralCombatController is present.
    /// </summary>
    public WeaponBase currentWeaponSelected;

    [NonSerialized] public bool useHandsAsWeapon;

    /// <summary>
    /// For players this is the HUD slot number, 0 to 3. For AI actors SelectInitialWeapon stores an
    /// array index here instead. InitializeWeaponSelector sets -1, which matches no slot, so the
    /// first selection never rotates a list.
    /// </summary>
    public int IDofWeaponListCurrentlySelected { get; private set; }

    /// <summary>
    /// A null entry means an empty place. Each acquisition rebuilds the whole array from the slot
    /// lists, so indices shift as weapons are added. Drops null single entries and do not compact
    /// the array.
    /// </summary>
    public WeaponBase[] allWeaponsInInventory = new WeaponBase[MaxWeaponCount];

    /// <summary>
    /// Applied with ForceMode.VelocityChange, so a dropped weapon gains 10 rad/s of spin about the
    /// world right axis whatever its mass.
    /// </summary>
    float physicalWeaponDropSpinTorque = 10.0f;
    /// <summary>
    /// Multiplies the unnormalized up-and-backward direction in Disarmed and is applied as an
    /// instant velocity change.
    /// </summary>
    private float KnockWeaponUpOnDisarmForce = 6.0f;

    /// <summary>
    /// Returns true at the first null entry, and false only when all 16 entries are filled.
    /// </summary>
    private bool DoesEmptyWeaponSlotExist
    {
        get
        {
            for(int i = 0; i < allWeaponsInInventory.Length; i++)
            {
                if(allWeaponsInInventory[i] == null)
                {
                    return true;
                }
            }

            return false;
        }
    }

    void Awake()
    {
        // The &= keeps the component enabled only if actuation has already happened. At Awake the
        // flag is normally still false, so Update stays idle until ActuateWeaponSelector enables
        // the component for a player.
        enabled &= IsWeaponSelectorActuated;
    }

    // Update is called once per frame
    void Update()
    {
        // With no bike there is no input handling. Weapon-change input is also ignored while the
        // rider is knocked off the bike.
        if (associatedActor.RRBike == null)
        {
            return;
        }

        if (!associatedActor.RRBike.IsKnockedOffBike)
        {
            GetButtonPressWeaponChangeInputs();
        }
    }

    public bool IsWeaponSelectorInitialized { get; private set; }
    public bool InitializeWeaponSelector(Actor actor)
    {
        // Repeated calls return true without rebinding, so switching to another actor needs
        // TeardownWeaponSelector first.
        if (IsWeaponSelectorInitialized)
        {
            return true;
        }

        associatedActor = actor;

        // Weapons already in the array are bound to the actor here. Spawned weapons are bound
        // later, in AcquireNewWeapon.
        for(int i = 0; i < allWeaponsInInventory.Length; i++)
        {
            if(allWeaponsInInventory[i] != null)
            {
                allWeaponsInInventory[i].associatedActor = actor;
            }
        }

        if (associatedActor.IsPlayer) //Only acquiring one sword and one secondary weapon.
        {
            // Replacing the lists discards whatever they held. The array is not cleared here, so
            // its old entries stay until AcquireNewWeapon rebuilds it from the lists.
            slotZeroWeaponsList = new List<WeaponBase>();
            slotOneWeaponsList = new List<WeaponBase>();
        }

        IsWeaponSelectorInitialized = true;

        IDofWeaponListCurrentlySelected = -1;

        return true;
    }

    /// <summary>
    /// Only unbinds the actor and clears the flag. Weapons are not deactuated and keep their own
    /// associatedActor reference; deactuation is the separate DeactuateWeaponSelector call.
    /// </summary>
    public bool TeardownWeaponSelector()
    {
        if (!IsWeaponSelectorInitialized)
        {
            return true;
        }

        associatedActor = null;

        IsWeaponSelectorInitialized = false;
        return true;
    }

    public bool IsWeaponSelectorActuated { get; private set; }
    /// <summary>
    /// Reads associatedActor, so InitializeWeaponSelector must run first. For players the starting
    /// weapon is selected before the loop below calls ActuateWeapon on each stored weapon.
    /// </summary>
    public bool ActuateWeaponSelector()
    {
        if (IsWeaponSelectorActuated)
        {
            return true;
        }

        if (associatedActor.IsPlayer)
        {
            // Turns on Update, so GetButtonPressWeaponChangeInputs polls input every frame. AI
            // actors keep the component disabled.
            enabled = true;

            SelectWeaponToStartMissionWith();
        }

        for (int i = 0; i < allWeaponsInInventory.Length; i++)
        {
            if (allWeaponsInInventory[i] != null)
            {
                allWeaponsInInventory[i].ActuateWeapon();
            }
        }

        IsWeaponSelectorActuated = true;
        return true;
    }

    public bool DeactuateWeaponSelector()
    {
        if (!IsWeaponSelectorActuated)
        {
            return true;
        }

        // Stops every coroutine on this component, including pending drops and
        // ShutDownWeapon_Permanently loops. Weapons that were waiting for off-camera destruction
        // are then no longer destroyed by this selector.
        StopAllCoroutines();

        enabled = false;
        // The component is disabled and its target set emptied, so a later actuation starts with
        // no old targets. The zone's GameObject keeps the active state ChangeCurrentWeaponSelected
        // last gave it.
        DetectZoneForAIProjectileWeapons.enabled = false;
        DetectZoneForAIProjectileWeapons.potentialTargets.Clear();

        for (int i = 0; i < allWeaponsInInventory.Length; i++)
        {
            if (allWeaponsInInventory[i] != null)
            {
                allWeaponsInInventory[i].DeactuateWeapon();
            }
        }

        IsWeaponSelectorActuated = false;
        return true;
    }

    #region attempting to acquire new weapons

    /// <summary>
    /// Entry point for pickups and starting weapons. A null prefab only logs a warning.
    /// </summary>
    public void AttemptToAcquireNewWeapon(WeaponBase newWeaponPrefabAcquired, bool guiMessage = true)
    {
        if (newWeaponPrefabAcquired == null)
        {
            Debuger.LogWarning("Attempting to acquire a null weapon. Ignoring.");
            return;
        }

        // The flag stays true only when no slot is null, and a full inventory returns early after
        // an optional refill, so AcquireNewWeapon runs only while at least one slot is empty.
        bool isWeaponInventoryFull = true;

        for (int i = 0; i < allWeaponsInInventory.Length; i++)
        {
            if(allWeaponsInInventory[i] == null)
            {
                isWeaponInventoryFull = false;
            }
        }

        if (isWeaponInventoryFull)
        {
            // When every entry is filled, only a player who already holds a weapon of the same
            // name gets an ammo refill. AI actors and new weapon types are ignored.
            if(associatedActor.IsPlayer && IsWeaponInInventory(newWeaponPrefabAcquired))
            {
                AttemptToRefillAmmoOfWeaponInInventory(newWeaponPrefabAcquired);
            }

            return;
        }

        AcquireNewWeapon(newWeaponPrefabAcquired, guiMessage);
    }

    /// <summary>
    /// Matches by WeaponName, so the prefab finds its spawned copy, and every matching entry is
    /// refilled. The amount starts at the stored weapon's StartingRounds and is replaced by the
    /// prefab's value when the prefab has a PlayerCombatController. For example, stored 12 and
    /// prefab 20 refill to 20. Entries without a PlayerCombatController are skipped.
    /// </summary>
    private void AttemptToRefillAmmoOfWeaponInInventory(WeaponBase weaponTypeToRefill)
    {
        for(int i = 0; i < allWeaponsInInventory.Length; i++)
        {
            if(allWeaponsInInventory[i] == null)
            {
                continue;
            }

            if(allWeaponsInInventory[i].WeaponName == weaponTypeToRefill.WeaponName)
            {
                PlayerCombatController weaponInInventoryAsCombatController = allWeaponsInInventory[i].GetComponent<PlayerCombatController>();

                if(weaponInInventoryAsCombatController != null)
                {
                    int startingAmmoAmountToRefill = weaponInInventoryAsCombatController.StartingRounds;

                    PlayerCombatController weaponToRefillAsCombatController = weaponTypeToRefill.GetComponent<PlayerCombatController>();

                    if(weaponToRefillAsCombatController != null)
                    {
                        startingAmmoAmountToRefill = weaponToRefillAsCombatController.StartingRounds;
                    }

                    weaponInInventoryAsCombatController.RefillAmmoToInitAmmo(startingAmmoAmountToRefill);
                }
            }
        }
    }

    public void AcquireNewWeapon(WeaponBase newWeaponPrefabAcquired, bool guiMessage)
    {
        // A weapon whose name is already in the array is not spawned again. The else branch
        // refills its ammo instead, for players and AI alike.
        if (!IsWeaponInInventory(newWeaponPrefabAcquired))
        {
            List<WeaponBase> newWeaponListAcquired;

            WeaponBase.WeaponHUDInventoryLocation newWeaponHUDInventoryLocation = newWeaponPrefabAcquired.hudInventoryLocation;

            // The prefab's HUD location picks the list. Any value outside the four slots leaves
            // the list null, and the Add call below needs a list, so prefabs must use one of the
            // four slots.
            switch(newWeaponHUDInventoryLocation)
            {
                case WeaponBase.WeaponHUDInventoryLocation.SLOT_ZERO:
                    newWeaponListAcquired = slotZeroWeaponsList;
                    break;
                case WeaponBase.WeaponHUDInventoryLocation.SLOT_ONE:

                    if(associatedActor.IsPlayer)
                    {
                        //When weapon acquired, ammo is initially updated since the player must have been sitting still (or a player gets the weapon without needing to explicitly selecting it first)
                        associatedActor.AssociatedPlayer.rrHUD.UpdateAmmoAmount(newWeaponPrefabAcquired.GetComponent<PlayerCombatController>().StartingRounds.ToString());
                        associatedActor.AssociatedPlayer.rrHUD.ShowRangedAttackBtn();
                    }

                    newWeaponListAcquired = slotOneWeaponsList;
                    break;
                case WeaponBase.WeaponHUDInventoryLocation.SLOT_TWO:
                    newWeaponListAcquired = slotTwoWeaponsList;
                    break;
                case WeaponBase.WeaponHUDInventoryLocation.SLOT_THREE:
                    newWeaponListAcquired = slotThreeWeaponsList;
                    break;
                default:
                    newWeaponListAcquired = null;
                    break;
            }

            // The prefab is used only for its name and settings. Everything after this line works
            // on the pooled instance.
            WeaponBase spawnedWeaponAcquired = Manager<RRSpawnPool>.Instance.Spawn(newWeaponPrefabAcquired, true) as WeaponBase;

            //Serves as a way to drop items from weapon inventory, including the default running slot.
            WeaponBase.WeaponHUDInventoryLocation weaponHUDInventoryLocation = newWeaponPrefabAcquired.hudInventoryLocation;
            // Caps per list: slot zero holds 2 weapons, and slot one holds 1 for a player or 7 for
            // AI; slots two and three have no cap here. When the target list is at its cap, its
            // last entry is dropped before the new weapon is added. Example: a player holding one
            // slot-one gun who picks up a differently named gun loses the first gun and keeps only
            // the new one.
            int maxWeaponsInSecondarySlot = 2;
            int maxWeaponsInRunningSlot = associatedActor.IsPlayer ? 1 : 7;

            if (weaponHUDInventoryLocation == WeaponBase.WeaponHUDInventoryLocation.SLOT_ZERO && newWeaponListAcquired.Count >= maxWeaponsInSecondarySlot ||
                weaponHUDInventoryLocation == WeaponBase.WeaponHUDInventoryLocation.SLOT_ONE && newWeaponListAcquired.Count >= maxWeaponsInRunningSlot)
            {

                // Finds the array index of the list's last weapon. If no entry matches, the index
                // stays 0 and entry 0 is dropped.
                int allWeaponsInventoryIndex = 0;

                for(int i = 0; i < allWeaponsInInventory.Length; i++)
                {
                    if(newWeaponListAcquired[newWeaponListAcquired.Count-1] == allWeaponsInInventory[i])
                    {
                        allWeaponsInventoryIndex = i;
                        break;
                    }
                }

                // The weapon's physical object falls, the weapon is shut down and queued for
                // destruction, and its entry is nulled. For players it is also removed from its
                // list.
                DropAWeaponFromInventory(allWeaponsInventoryIndex);
            }

            // Appended at the end, so the new weapon becomes the slot's selected weapon only if
            // the list was empty. Selecting it is left to the caller or to input.
            newWeaponListAcquired.Add(spawnedWeaponAcquired);

            if (associatedActor.IsPlayer && guiMessage)
            {
                associatedActor.AssociatedPlayer.rrHUD.DisplayNewGotWeaponAcquiredMessage(newWeaponPrefabAcquired.HUDIconSelected);
            }

            spawnedWeaponAcquired.associatedActor = associatedActor;
            // Actuated and holstered while its GameObject is still active. The SetActive(false)
            // that follows hides the instance until ChangeCurrentWeaponSelected reactivates it.
            spawnedWeaponAcquired.ActuateWeapon();

            HolsterPhysicalWeaponObject(spawnedWeaponAcquired);

            spawnedWeaponAcquired.gameObject.SetActive(false); //The actual rider's weapon keeps the default weapon's physical object. The new weapon object is basically hidden.

            // The array is rebuilt from scratch: cleared, then filled from slots zero, one, two
            // and three in that order. Example: lists [sword], [gun], [], [bomb] give entry 0
            // sword, entry 1 gun, entry 2 bomb and the rest null. Array indices stored before a
            // rebuild no longer point at the same weapons.
            int runningPosition = 0;

            for(int i = 0; i < allWeaponsInInventory.Length; i++)
            {
                allWeaponsInInventory[i] = null;
            }

            for(int i = 0; i < slotZeroWeaponsList.Count; i++)
            {
                allWeaponsInInventory[runningPosition] = slotZeroWeaponsList[i];
                runningPosition++;
            }

            for (int i = 0; i < slotOneWeaponsList.Count; i++)
            {
                allWeaponsInInventory[runningPosition] = slotOneWeaponsList[i];
                runningPosition++;
            }

            for (int i = 0; i < slotTwoWeaponsList.Count; i++)
            {
                allWeaponsInInventory[runningPosition] = slotTwoWeaponsList[i];
                runningPosition++;
            }

            for (int i = 0; i < slotThreeWeaponsList.Count; i++)
            {
                allWeaponsInInventory[runningPosition] = slotThreeWeaponsList[i];
                runningPosition++;
            }

            if (weaponStandardTransform != null)
            {
                // Position and rotation are set in world space before parenting. Assigning
                // transform.parent keeps the world pose, so the weapon stays on the standard
                // transform under the selector.
                spawnedWeaponAcquired.transform.position = weaponStandardTransform.position;
                spawnedWeaponAcquired.transform.rotation = weaponStandardTransform.rotation;
            }
            else
            {
                Debuger.LogWarning("Weapon standard transform not found for actor " + associatedActor.name + "! You need to set this up in the weapon selection script!");
            }

            spawnedWeaponAcquired.transform.parent = transform;

            if (associatedActor.IsPlayer)
            {
                associatedActor.AssociatedPlayer.rrHUD.UpdateWeaponsInventoryDisplay(IDofWeaponListCurrentlySelected);
                associatedActor.AssociatedPlayer.NotifyPlayerWeaponWasAcquired(spawnedWeaponAcquired);
                associatedActor.AssociatedPlayer.rrHUD.MakeWeaponIconBlink(spawnedWeaponAcquired);
            }
        }
        else
        {
            AttemptToRefillAmmoOfWeaponInInventory(newWeaponPrefabAcquired);
        }
    }

    /// <summary>
    /// Compares by WeaponName, so a prefab and its spawned instance count as the same weapon, and
    /// two different weapons that share a name count as one. The argument's name is read whenever
    /// an entry is filled, so it must then be non-null.
    /// </summary>
    public bool IsWeaponInInventory(WeaponBase weapon)
    {
        for (int i = 0; i < allWeaponsInInventory.Length; i++)
        {
            WeaponBase weaponsInInventoryPosition = allWeaponsInInventory[i];

            if (weaponsInInventoryPosition == null)
            {
                continue;
            }

            if (weaponsInInventoryPosition.WeaponName == weapon.WeaponName)
            {
                return true;
            }
        }

        return false;
    }
    
    #endregion

    #region selecting new weapon to use normally (but with special exclusions).

    /// <summary>
    /// Select initial weapon used in stage. Should be called once.
    /// </summary>
    public void SelectInitialWeapon()
    {
        // Players take the first non-empty slot in the order 0 to 3; when all four slots are empty
        // nothing changes. Because this goes through AttemptWeaponSelectionChange, a chosen slot
        // that is already current is rotated first, so the next weapon in it is picked.
        if (associatedActor.IsPlayer)
        {
            if (slotZeroWeaponsList.Count > 0)
            {
                AttemptWeaponSelectionChange(0);
            }
            else if (slotOneWeaponsList.Count > 0)
            {
                AttemptWeaponSelectionChange(1);
            }
            else if (slotTwoWeaponsList.Count > 0)
            {
                AttemptWeaponSelectionChange(2);
            }
            else if (slotThreeWeaponsList.Count > 0)
            {
                AttemptWeaponSelectionChange(3);
            }
        }
        else
        {
            // AI actors take the first filled array entry and pass its array index as the slot id.
            // With an empty array only a warning is logged and the previous selection stays.
            for (int i = 0; i < allWeaponsInInventory.Length; i++)
            {
                WeaponBase weaponPositionInInventoryAndIterator = allWeaponsInInventory[i];

                if (weaponPositionInInventoryAndIterator != null)
                {
                    ChangeCurrentWeaponSelected(i, weaponPositionInInventoryAndIterator);
                    return;
                }
            }

            Debuger.LogWarning("Could not select an initial weapon for our actor, because there's nothing in his weapon inventory.");
        }
    }

    public void SelectWeaponToStartMissionWith()
    {
        // The first call ever runs SelectInitialWeapon. Later calls reselect element 0 of the
        // remembered slot without rotating it.
        if (!selectedInitialWeaponOnFirstSceneStartup)
        {
            SelectInitialWeapon();
            selectedInitialWeaponOnFirstSceneStartup = true;
        }
        else
        {
            //Selecting the weapon last used last mission because we saved it in memory before (such as saving the slot position to select on startup)
            List<WeaponBase> weaponListWerSwitchingTo;

            // Ids outside 0 to 3, such as the -1 set by InitializeWeaponSelector, read slot zero's
            // list but pass the raw id on, so the selector keeps that id. An empty list selects
            // nothing.
            switch (IDofWeaponListCurrentlySelected)
            {
                case 0:
                    weaponListWerSwitchingTo = slotZeroWeaponsList;
                    break;
                case 1:
                    weaponListWerSwitchingTo = slotOneWeaponsList;
                    break;
                case 2:
                    weaponListWerSwitchingTo = slotTwoWeaponsList;
                    break;
                case 3:
                    weaponListWerSwitchingTo = slotThreeWeaponsList;
                    break;
                default:
                    weaponListWerSwitchingTo = slotZeroWeaponsList;
                    break;
            }

            if (weaponListWerSwitchingTo.Count > 0)
            {
                ChangeCurrentWeaponSelected(IDofWeaponListCurrentlySelected, weaponListWerSwitchingTo[0]);
            }
        }
    }

    /// <summary>
    /// For determining input used to change weapon.
    /// </summary>
    private void GetButtonPressWeaponChangeInputs()
    {
        // Polled every frame while riding, and needs the actor's controller to be set.
        ActorController actorController = associatedActor.RRActorController;

        //Changing melee weapons. Melee weapons are in slot 0
        if (actorController.SwitchMeleeWeapon || (!(currentWeaponSelected is SwingableMeleeWeapon) && actorController.MeleeAttack))
        {
            // Fires on the switch button, or on a melee attack while the current weapon is not a
            // swingable melee weapon. That includes holding no weapon, since `is` is false for
            // null. Pressing switch while slot 0 is current rotates slot 0's list, which cycles
            // through the melee weapons.
            AttemptWeaponSelectionChange(0);
        }
        //Changing ranged weapons. Ranged weapons are in slot 1
        //(Since you are using the default weapon change key, the only time you should be able to change to another type of weapon is your current weapon is a melee weapon)
        else if (actorController.RangedAttack && currentWeaponSelected is SwingableMeleeWeapon)
        {
            // A ranged attack switches to slot 1 only while a swingable melee weapon is held. With
            // a gun already out, the press does not reselect anything.
            AttemptWeaponSelectionChange(1);
        }
    }

    /// <summary>
    /// Called when player wants to cycle their primary weapons[0] and special weapons[1] lists
    /// </summary>
    public void AutoSelectNewWeapon()
    {
        Debug.Log("todo auto select new weapon");
    }

    /// <summary>
    /// Attempt to switch weapon index number 0 to 3 list. (0 to 3 refers to the inventory HUD icons)
    /// </summary>
    public bool AttemptWeaponSelectionChange(int weaponListButtonPressed)
    {
        // Only players switch through here; for AI the method returns false and changes nothing.
        // For players it returns true even when the chosen list is empty and nothing was selected.
        // Slots 0 and 1 also show or hide the HUD's melee-switch button.
        if (associatedActor.IsPlayer) //player Actor only
        {
            List<WeaponBase> weaponListWerSwitchingTo;

            switch (weaponListButtonPressed)
            {
                case 0:
                    associatedActor.AssociatedPlayer.rrHUD.ShowSwitchMeleeWeaponBtn();
                    weaponListWerSwitchingTo = slotZeroWeaponsList;
                    break;
                case 1:
                    associatedActor.AssociatedPlayer.rrHUD.HideSwitchMeleeWeaponBtn();
                    weaponListWerSwitchingTo = slotOneWeaponsList;
                    break;
                case 2:
                    weaponListWerSwitchingTo = slotTwoWeaponsList;
                    break;
                case 3:
                    weaponListWerSwitchingTo = slotThreeWeaponsList;
                    break;
                default:
                    // Ids outside 0 to 3 use slot zero's list but keep the raw id.
                    weaponListWerSwitchingTo = slotZeroWeaponsList;
                    break;
            }

            if (IDofWeaponListCurrentlySelected == weaponListButtonPressed)
            {

                // Pressing the current slot again rotates its list left by one, so the next weapon
                // comes to the front. Example: [a, b, c] becomes [b, b, c], then [b, c, c], and
                // the saved a goes last, giving [b, c, a] with b selected. A one-element list
                // rotates to itself and reselects the same weapon. Element 0 is read here, so the
                // list must not be empty.
                WeaponBase weaponWeSwitchedOutOf = weaponListWerSwitchingTo[0];

                for (int i = 0; i < weaponListWerSwitchingTo.Count; i++)
            {
                if (weaponListWerSwitchingTo.Count > i + 1)
                {
                    weaponListWerSwitchingTo[i] = weaponListWerSwitchingTo[i + 1];
                }
            }

            weaponListWerSwitchingTo[weaponListWerSwitchingTo.Count - 1] = weaponWeSwitchedOutOf;
        }

            if (weaponListWerSwitchingTo.Count > 0)
            {
                // Element 0 is the weapon brought out. An empty list leaves the current weapon in
                // place.
                ChangeCurrentWeaponSelected(weaponListButtonPressed, weaponListWerSwitchingTo[0]);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Change the weapon that is currently selected and message it take out(disable) and invoking the new weapon effects (such as physical object placement, enabling weapon
    /// script, and HUD update(for player)).
    /// </summary>
    /// <param name="listOfWeaponWereSwitchingTo">List of weapon were switching to.</param>
    /// <param name="weaponWereSwitchingTo">Weapon were switching to.</param>
    public void ChangeCurrentWeaponSelected(int listOfWeaponWereSwitchingTo, WeaponBase weaponWereSwitchingTo)
    {
        // The selector's GameObject must have a GeneralCombatController, which is read below
        // without a null check. Reselecting the same weapon also passes through this holster and
        // shutdown before the weapon is drawn again.
        if (currentWeaponSelected != null) //Taking down previously equipped weapon
        {

            if (currentWeaponSelected.PhysicalWeapon != null)
            {
                HolsterPhysicalWeaponObject(currentWeaponSelected);
            }

            GetComponent<GeneralCombatController>().CancelCurrentCombatAction();
            // Shutdown disables the old weapon's combat controller and may null
            // currentWeaponSelected, which the next lines overwrite.
            ShutDownCurrentlySelectedWeapon_Temporarily();
        }

        IDofWeaponListCurrentlySelected = listOfWeaponWereSwitchingTo;
        currentWeaponSelected = weaponWereSwitchingTo;

        // Reverses the SetActive(false) done at acquisition. The attack and deflect colliders
        // start off, and the ground-drop collider stays disabled while the weapon is held.
        currentWeaponSelected.gameObject.SetActive(true);
        currentWeaponSelected.DisableAttackAndDeflectWeaponColliders();

        if (currentWeaponSelected.PhysicalWeaponDroppedOnGroundCollider != null)
        {
            currentWeaponSelected.PhysicalWeaponDroppedOnGroundCollider.enabled = false;
        }

        currentWeaponSelected.associatedActor = associatedActor;

        if (currentWeaponSelected.PhysicalWeapon != null)
        {
            // The cosmetic collider script is given the bike's rigidbody, so
            // associatedActor.RRBike must be set.
            var cosmeticCollider = currentWeaponSelected.PhysicalWeapon.GetComponent<CosmeticRigidbodyColliderScript>();
            if (cosmeticCollider != null)
                cosmeticCollider.associatedRigidbody = associatedActor.RRBike.BikeRigidbody;

            // Places the physical object according to its stow spot. For players this may also
            // start a draw animation.
            UnholsterWeaponAnimation();
        }

        if (currentWeaponSelected is MeleeWeaponBase) //make melee damage script apply this new weapon
        {
            // Melee weapons are handed to the actor's melee combat script. A trail controller, if
            // present, follows the bike rigidbody's transform.
            associatedActor.UnchangingElements.myMeleeCombatScript.AssignCurrentMeleeWeapon(currentWeaponSelected as MeleeWeaponBase);

            WeaponTrailController trailController = currentWeaponSelected.GetComponent<WeaponTrailController>();
            if (trailController != null)
            {
                trailController.SetActorToFollow(associatedActor.RRBike.BikeRigidbody.transform);
            }
        }

        if (associatedActor.IsPlayer) //Player-controlled logicd
        {
            // A weapon may carry both an AI and a player combat controller. For a player the AI
            // one is switched off and the player one is enabled.
            AICombatControllerBase aiCombatController = currentWeaponSelected.GetComponent<AICombatControllerBase>();

            if (aiCombatController != null)
            {
                aiCombatController.enabled = false;
            }

            associatedActor.AssociatedPlayer.rrHUD.UpdateWeaponsInventoryDisplay(IDofWeaponListCurrentlySelected);
            associatedActor.AssociatedPlayer.LastWeaponInventoryIndex = listOfWeaponWereSwitchingTo; //saving index for when restarting

            PlayerCombatController playerWeaponCombatController = currentWeaponSelected.GetComponent<PlayerCombatController>();

            if (playerWeaponCombatController != null)
            {
                // DropWeaponIfEmpty runs only for a controller that was started up before, which
                // means the weapon is being reselected. A weapon selected for the first time goes
                // straight to StartupWeapon.
                if (playerWeaponCombatController.IsWeaponStartedUp)
                {
                    playerWeaponCombatController.DropWeaponIfEmpty();
                }

                playerWeaponCombatController.enabled = true;
                playerWeaponCombatController.SetImportantReferences(associatedActor.AssociatedPlayer);
                playerWeaponCombatController.StartupWeapon();
            }

            // Projectile weapons switch the rider to aiming and the camera to gun mode with
            // dynamic zoom off. Every other weapon reverses both.
            PlayerCameraPivot gameCam = associatedActor.AssociatedPlayer.cameraPivot;

            if (currentWeaponSelected is ProjectileWeaponBase)
            {
                riderAnimationScript.SetAimingGunToggle(true);
                gameCam.currentWeaponAllowsForDynamicZoom = false;
                gameCam.ChangePositionDelayToGunMode();
            }
            else
            {
                riderAnimationScript.SetAimingGunToggle(false);
                gameCam.currentWeaponAllowsForDynamicZoom = true;
                gameCam.ChangePositionDelayToNonGunMode();
            }

            // For the player, a weapon named "PipeBomb" also counts as shootable by name, so the
            // targeting zone is active for it too. The AI branch counts only projectile weapons.
            bool isCurrentWeaponShootable = currentWeaponSelected is ProjectileWeaponBase || currentWeaponSelected.WeaponName == "PipeBomb";

            //Player's gun aiming is helped by the projectile targeting zone (if AI is within zone, player will deflect to AI). Melee weapons don't need this.
            DetectZoneForAIProjectileWeapons.gameObject.SetActive(isCurrentWeaponShootable);
            DetectZoneForAIProjectileWeapons.enabled = isCurrentWeaponShootable;

            // IsPlayer is written only when the weapon is shootable. Otherwise the zone is off and
            // IsPlayer keeps its previous value.
            if (isCurrentWeaponShootable)
            {
                //weapon is equipped, and is a weapon that can shoot.
                DetectZoneForAIProjectileWeapons.IsPlayer = true;
            }
        }
        else //non player-controlled logic
        {
            // AI path: the player controller is switched off, so only the AI controller drives the
            // weapon.
            PlayerCombatController playerWeaponCombatController = currentWeaponSelected.GetComponent<PlayerCombatController>();

            if (playerWeaponCombatController != null)
            {
                playerWeaponCombatController.enabled = false;
            }

            bool isCurrentWeaponShootable = currentWeaponSelected is ProjectileWeaponBase;

            //AI's gun aiming is helped by the projectile targeting zone (if player is within zone, AI will deflect to player). Melee weapons don't need this.
            DetectZoneForAIProjectileWeapons.gameObject.SetActive(isCurrentWeaponShootable);
            DetectZoneForAIProjectileWeapons.enabled = isCurrentWeaponShootable;

            if (isCurrentWeaponShootable)
            {
                //weapon is equipped, and is a weapon that can shoot.
                DetectZoneForAIProjectileWeapons.IsPlayer = false;
            }

            AICombatControllerBase aiCombatController = currentWeaponSelected.GetComponent<AICombatControllerBase>();

            // Without an AI controller, the pipe-bomb detector is switched off and the method
            // returns, so nothing after it runs for that weapon.
            if (aiCombatController == null)
            {
                associatedActor.RRAIBikeController.pipeBombDetectorScript.gameObject.SetActive(false);
                return;
            }

            // The controller is enabled and given the actor before StartupAIWeapon runs.
            aiCombatController.enabled = true;
            aiCombatController.SetImportantReferences(associatedActor);
            aiCombatController.StartupAIWeapon();

            //Only user needs to search for AI pipe bombs to avoid.
            associatedActor.RRAIBikeController.pipeBombDetectorScript.gameObject.SetActive(aiCombatController is AIPipeBombCombatController);
        }
    }


    public void HolsterPhysicalWeaponObject(WeaponBase weaponToHolster)
    {
        // Does nothing once the selector has been torn down. The physical object must have a
        // Rigidbody, which is read without a check.
        if(associatedActor == null)
        {
            return;
        }

        RiderAttributes actorAttributes = associatedActor.RRRiderAttributes;
        if (weaponToHolster.PhysicalWeapon == null)
        {
            Debuger.Log("Physical weapon is null!!!");
        }
        else
        {
            Rigidbody weaponToHolsterPhysicalWeaponRigidbody = weaponToHolster.PhysicalWeapon.GetComponent<Rigidbody>();

            // Kinematic with no interpolation, so the object follows its new parent instead of
            // being moved by physics.
            weaponToHolsterPhysicalWeaponRigidbody.isKinematic = true;

            if (weaponToHolster.PhysicalWeaponDroppedOnGroundCollider)
            {
                weaponToHolster.PhysicalWeaponDroppedOnGroundCollider.enabled = false;
            }
            else
            {
                Debuger.LogWarning("Weapon " + weaponToHolster.name + " does not have its physical weapon drop collider setup properly.");
            }

            weaponToHolsterPhysicalWeaponRigidbody.interpolation = RigidbodyInterpolation.None;
            Transform weaponPhysicalObjectTransform = weaponToHolster.PhysicalWeapon.transform;
            Transform weaponAlternativeHandTransform = null;

            if (weaponToHolster.PhysicalWeaponAnotherrHand != null)
            {
                weaponAlternativeHandTransform = weaponToHolster.PhysicalWeaponAnotherrHand.transform;
            }

            // None, On_Bike, and Back without a spine attach point all hide the object under the
            // weapon's own transform. Back with a spine attach point mounts it on the spine at the
            // configured local pose. The hip spots leave the object, and any second-hand object,
            // where they are, with physics already turned off.
            switch (weaponToHolster.weaponStowSpot)
            {
                case WeaponBase.WeaponStowSpot.None:

                    //putting weapon in rider's hand
                    weaponPhysicalObjectTransform.parent = weaponToHolster.transform;

                    weaponToHolster.PhysicalWeapon.SetActive(false);

                    if (weaponAlternativeHandTransform != null)
                    {
                        weaponAlternativeHandTransform.parent = weaponToHolster.transform;
                        weaponToHolster.PhysicalWeaponAnotherrHand.SetActive(false);
                    }

                    break;
                case WeaponBase.WeaponStowSpot.Back:

                    if (actorAttributes.SpineWeaponAttach)
                    {
                        weaponPhysicalObjectTransform.parent = actorAttributes.WeaponAttachSpine.locationParent;
                        // Local rotation and position are set after parenting, so the configured
                        // pose is relative to the spine parent.
                        weaponPhysicalObjectTransform.localRotation = actorAttributes.WeaponAttachSpine.rotation;
                        weaponPhysicalObjectTransform.localPosition = actorAttributes.WeaponAttachSpine.position;

                        if (weaponAlternativeHandTransform != null)
                        {
                            weaponAlternativeHandTransform.parent = weaponToHolster.transform;
                            weaponToHolster.PhysicalWeaponAnotherrHand.SetActive(false);
                        }
                    }
                    else
                    {
                        weaponPhysicalObjectTransform.parent = weaponToHolster.transform;

                        weaponToHolster.PhysicalWeapon.SetActive(false);

                        if (weaponAlternativeHandTransform != null)
                        {
                            weaponAlternativeHandTransform.parent = weaponToHolster.transform;
                            weaponToHolster.PhysicalWeaponAnotherrHand.SetActive(false);
                        }
                    }
                    break;
                case WeaponBase.WeaponStowSpot.Right_Hip:
                    break;
                case WeaponBase.WeaponStowSpot.Left_Hip:
                    break;
                case WeaponBase.WeaponStowSpot.On_Bike:

                    weaponPhysicalObjectTransform.parent = weaponToHolster.transform;

                    weaponToHolster.PhysicalWeapon.SetActive(false);

                    if (weaponAlternativeHandTransform != null)
                    {
                        weaponAlternativeHandTransform.parent = weaponToHolster.transform;
                        weaponToHolster.PhysicalWeaponAnotherrHand.SetActive(false);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    void UnholsterWeaponAnimation()
    {
        // AI actors always go straight to the right hand. Only players branch on the stow spot and
        // play draw animations.
        RiderAttributes actorAttributes = associatedActor.RRRiderAttributes;

        if (associatedActor.IsPlayer)
        {
            switch (currentWeaponSelected.weaponStowSpot)
            {
                case WeaponBase.WeaponStowSpot.None:

                    // The object is made kinematic and put in the right hand, and the select sound
                    // plays if it was not already held.
                    MakePhysicalWeaponKinematicAndPutInRightHand();

                    break;
                case WeaponBase.WeaponStowSpot.Back:

                    // The back draw needs the spine attach point. Without it a warning is logged
                    // and the plain right-hand path is used.
                    if (actorAttributes.SpineWeaponAttach)
                    {
                        PutPhysicalWeaponInRightHand();
                        riderAnimationScript.DrawWeaponFromRiderBack();
                    }
                    else
                    {
                        Debuger.LogWarning(String.Format("Rider doesn't have his spineweaponAttach setup properly.\nRider: '{0}'", associatedActor.RRRiderAttributes.name));
                        MakePhysicalWeaponKinematicAndPutInRightHand();
                    }
                    break;
                // Hip stow spots do nothing here, so the physical object stays where
                // HolsterPhysicalWeaponObject left it.
                case WeaponBase.WeaponStowSpot.Right_Hip:
                    break;
                case WeaponBase.WeaponStowSpot.Left_Hip:
                    break;
                case WeaponBase.WeaponStowSpot.On_Bike:
                    // Moves the object straight to the right hand, without the kinematic setup or
                    // the sound. Holstering at acquisition and on switch-out has already made it
                    // kinematic.
                    PutPhysicalWeaponInRightHand();
                    riderAnimationScript.DrawWeaponFromBike();
                    break;
                default:
                    break;
            }
        }
        else
        {
            MakePhysicalWeaponKinematicAndPutInRightHand();
        }
    }

    public void MakePhysicalWeaponKinematicAndPutInRightHand()
    {
        // Returns without effect when there is no current weapon or no physical object.
        if ((currentWeaponSelected == null) || 
            (currentWeaponSelected.PhysicalWeapon == null))
        {
            return;
        }

        GameObject weaponPhysicalObject = currentWeaponSelected.PhysicalWeapon;

        // Activation is needed because holstering hides the object for most stow spots.
        if (weaponPhysicalObject.activeSelf == false)
        {
            weaponPhysicalObject.SetActive(true);
        }

        // A missing drop rigidbody or drop collider only logs a warning, and the rest of the
        // method still runs.
        if (currentWeaponSelected.PhysicalWeaponDroppedRigidbody != null)
        {
            currentWeaponSelected.PhysicalWeaponDroppedRigidbody.isKinematic = true;
            currentWeaponSelected.PhysicalWeaponDroppedRigidbody.interpolation = RigidbodyInterpolation.None;
        }
        else
        {
            Debuger.LogWarning(String.Format("The rider's weapon '{0}' doesn't have a rigidbody, for when the weapon drops from the rider's hand.", currentWeaponSelected.name));
        }

        if (currentWeaponSelected.PhysicalWeaponDroppedOnGroundCollider != null)
        {
            currentWeaponSelected.PhysicalWeaponDroppedOnGroundCollider.enabled = false;
        }
        else
        {
            Debuger.LogWarning("Weapon " + currentWeaponSelected.name + " does not have its physical weapon drop collider setup properly.");
        }

        //Only put weapon in hands if weapon isnt in places where its parent transforms are; meaning, only do so if its isnt currently held.
        bool canPutWeaponInRidersHand = weaponPhysicalObject.transform.parent != leftHandWeaponTransform.parent &&
                                        weaponPhysicalObject.transform.parent != rightHandWeaponTransform.parent;

        // The test compares the object's parent with the parents of both hand transforms. Only
        // when it matches neither is the object moved into the right hand and the select sound
        // played.
        if (canPutWeaponInRidersHand)
        {
            PutPhysicalWeaponInRightHand();

            PlayCurrentWeaponSelectedSound();
        }
    }

    public void PutPhysicalWeaponInRightHand()
    {
        // Has no null checks, so it needs a current weapon with a physical object. World rotation
        // and position are copied from the hand, so the object sits at the hand's origin. A
        // second-hand object, if any, is activated and placed at the left hand's origin with
        // identity local rotation.
        currentWeaponSelected.PhysicalWeapon.SetActive(true);
        Transform weaponPhysicalTransform = currentWeaponSelected.PhysicalWeapon.transform;

        Transform weaponPhysicalTransformAlternativeHand = null;

        if (currentWeaponSelected.PhysicalWeaponAnotherrHand != null)
        {
            if (currentWeaponSelected.PhysicalWeaponAnotherrHand.activeSelf == false)
            {
                currentWeaponSelected.PhysicalWeaponAnotherrHand.SetActive(true);
            }

            weaponPhysicalTransformAlternativeHand = currentWeaponSelected.PhysicalWeaponAnotherrHand.transform;
        }

        weaponPhysicalTransform.parent = rightHandWeaponTransform;
        weaponPhysicalTransform.rotation = rightHandWeaponTransform.rotation;
        weaponPhysicalTransform.position = rightHandWeaponTransform.position;

        if (weaponPhysicalTransformAlternativeHand != null)
        {
            weaponPhysicalTransformAlternativeHand.parent = leftHandWeaponTransform;
            weaponPhysicalTransformAlternativeHand.localPosition = Vector3.zero;
            weaponPhysicalTransformAlternativeHand.localRotation = Quaternion.identity;
        }
    }

    public void PutPhysicalWeaponInLeftHand()
    {
        // Only the main object moves. A second-hand object is left untouched.
        currentWeaponSelected.PhysicalWeapon.SetActive(true);
        Transform weaponPhysicalTransform = currentWeaponSelected.PhysicalWeapon.transform;

        weaponPhysicalTransform.parent = leftHandWeaponTransform;
        weaponPhysicalTransform.rotation = leftHandWeaponTransform.rotation;
        weaponPhysicalTransform.position = leftHandWeaponTransform.position;
    }

    #endregion

    /// <summary>
    /// Dropping a rider's weapon that has no ammo left.
    /// </summary>
    public void DropCurrentlySelectedOutOfAmmoWeaponFromInventory()
    {
        // Finds the current weapon's array index; when the weapon is not in the array, nothing is
        // dropped. StartCoroutine runs a coroutine up to its first yield, so the drop and shutdown
        // are done when DropAWeaponFromInventory returns, and currentWeaponSelected may already be
        // null.
        for (int i = 0; i < allWeaponsInInventory.Length; i++)
        {
            if (currentWeaponSelected != null && currentWeaponSelected == allWeaponsInInventory[i])
            {
                DropAWeaponFromInventory(i);
                break;
            }
        }

        if(associatedActor.IsPlayer)
        {
            // Players have the ranged button hidden whichever weapon was dropped.
            associatedActor.AssociatedPlayer.rrHUD.HideRangedAttackBtn();
        }

        // Picks a replacement. For a player whose current slot is the one chosen, that slot's list
        // is rotated first.
        SelectInitialWeapon();
    }

    /// <summary>
    /// Dropping a physical weapon and removing from weapon inventory.
    /// </summary>
    /// <param name="weaponInventoryPosition">Weapon inventory position.</param>
    public void DropAWeaponFromInventory(int weaponInventoryPosition)
    {
        // The index must be 0 to 15. DropPhysicalWeaponObjectFromRidersBody with zero wait, and
        // the shutdown part of ShutDownWeapon_Permanently, both finish before their StartCoroutine
        // calls return.
        WeaponBase weaponDropping = allWeaponsInInventory[weaponInventoryPosition];

        if (weaponDropping != null)
        {
            StartCoroutine(DropPhysicalWeaponObjectFromRidersBody(weaponDropping, 0.0f));
            StartCoroutine(ShutDownWeapon_Permanently(weaponDropping));
        }

        // Detaching the weapon root from the selector stops it following the rider while it waits
        // to be destroyed.
        if (weaponDropping != null)
            allWeaponsInInventory[weaponInventoryPosition].transform.parent = null;
        // The entry is nulled even when it was already empty, and the array is not compacted.
        allWeaponsInInventory[weaponInventoryPosition] = null;

        // Only players have their slot list updated and the HUD refreshed. For AI actors the lists
        // keep the dropped weapon.
        if (associatedActor != null && 
            associatedActor.IsPlayer &&
            weaponDropping != null)
        {
            switch (weaponDropping.hudInventoryLocation)
            {
                case WeaponBase.WeaponHUDInventoryLocation.SLOT_ZERO:
                    slotZeroWeaponsList.Remove(weaponDropping);
                    break;
                case WeaponBase.WeaponHUDInventoryLocation.SLOT_ONE:
                    slotOneWeaponsList.Remove(weaponDropping);
                    break;
                case WeaponBase.WeaponHUDInventoryLocation.SLOT_TWO:
                    slotTwoWeaponsList.Remove(weaponDropping);
                    break;
                case WeaponBase.WeaponHUDInventoryLocation.SLOT_THREE:
                    slotThreeWeaponsList.Remove(weaponDropping);
                    break;
            }

            associatedActor.AssociatedPlayer.rrHUD.UpdateWeaponsInventoryDisplay(IDofWeaponListCurrentlySelected);
        }
    }

    /// <summary>
    /// Drop the ranged weapon(s).
    /// </summary>
    public void DropRangedWeapon()
    {
        // Drops every filled entry that is not a swingable melee weapon, including slot-two and
        // slot-three items, and selects nothing new.
        for (int i = 0; i < allWeaponsInInventory.Length; i++)
        {
            if(allWeaponsInInventory[i] != null && !(allWeaponsInInventory[i] is SwingableMeleeWeapon))
            {
                DropAWeaponFromInventory(i);
            }
        }
    }

    /// <summary>
    /// Dropping physical weapons from rider when getting disarmed or out of ammo.
    /// </summary>
    /// <returns>The physical weapon object from riders body.</returns>
    /// <param name="weaponToDrop">Weapon to drop.</param>
    /// <param name="WaitTimeBeforeActuallyDroppingTheWeapon">Wait time before actually dropping the weapon.</param>
    public IEnumerator DropPhysicalWeaponObjectFromRidersBody(WeaponBase weaponToDrop, float WaitTimeBeforeActuallyDroppingTheWeapon)
    {
        // Does nothing without a weapon, a physical object or an actor. With a zero wait it never
        // yields, so the whole drop happens inside the StartCoroutine call; a positive wait delays
        // every step after it.
        if (weaponToDrop != null &&
            weaponToDrop.PhysicalWeapon != null &&
            associatedActor != null)
        {
            GameObject physicalWeapon = weaponToDrop.PhysicalWeapon;
            Collider physicalWeaponDroppedCollider = weaponToDrop.PhysicalWeaponDroppedOnGroundCollider;
            Rigidbody physicalWeaponDroppedRigidbody = weaponToDrop.PhysicalWeaponDroppedRigidbody;

            if (WaitTimeBeforeActuallyDroppingTheWeapon > 0.0f)
            {
                yield return new WaitForSeconds(WaitTimeBeforeActuallyDroppingTheWeapon);
            }

            // The object is reparented to the actor, not to the scene root.
            physicalWeapon.transform.SetParent(associatedActor.transform);

            if (physicalWeaponDroppedCollider != null)
            {
                physicalWeaponDroppedCollider.enabled = true;
            }

            if (physicalWeaponDroppedRigidbody != null)
            {
                
                // Turning off kinematic hands the object to physics, and interpolation smooths its
                // rendered motion.
                physicalWeaponDroppedRigidbody.isKinematic = false;
                physicalWeaponDroppedRigidbody.interpolation = RigidbodyInterpolation.Interpolate;

                // The object starts with the bike's velocity while the rider is mounted, or the
                // crashed bike model's velocity when knocked off, so it carries the rider's
                // momentum.
                if (!associatedActor.UnchangingElements.myBikeScript.IsKnockedOffBike)
                {
                    physicalWeaponDroppedRigidbody.velocity = associatedActor.UnchangingElements.myBikeScript.BikeRigidbody.velocity;
                }
                else
                {
                    physicalWeaponDroppedRigidbody.velocity = associatedActor.UnchangingElements.myBikeScript.crashedBikePhysicsModel.velocity;
                }

                physicalWeaponDroppedRigidbody.AddTorque(Vector3.right * physicalWeaponDropSpinTorque, ForceMode.VelocityChange);
            }
        }
    }

    /// <summary>
    /// Used on switch-out: the controllers are disabled, but the weapon stays in the inventory and
    /// can be selected again.
    /// </summary>
    void ShutDownCurrentlySelectedWeapon_Temporarily()
    {
        ShutdownWeaponUnifiedBehavior(currentWeaponSelected);
    }


    public IEnumerator ShutDownWeapon_Permanently(WeaponBase weaponToDestroy)
    {
        // Without a physical object the coroutine exits before any shutdown, so such a weapon is
        // neither shut down nor destroyed here.
        if(weaponToDestroy.PhysicalWeapon == null || weaponToDestroy.PhysicalWeapon.transform == null)
        {
            yield break;
        }

        Transform weaponPhysicalObjectTransform = weaponToDestroy.PhysicalWeapon.transform;
        // Runs before the first yield, so it happens during the StartCoroutine call.
        ShutdownWeaponUnifiedBehavior(weaponToDestroy);

        yield return new WaitForSeconds(TimeToWaitAfterWeaponShutDownToDestroy);

        //Wait forever, until weapon is off-screen to destroy it.
        while (weaponToDestroy && weaponPhysicalObjectTransform)
        {
            // Unity's null check in the loop condition ends the loop once either object is
            // destroyed, here or elsewhere. During gameplay both objects are destroyed only when
            // the physical object is off camera. With no current GameMode they are destroyed at
            // once, and since Destroy takes effect at the end of the frame, the loop ends after
            // the next wait.
            if (GameMode.Current != null)
            {
                if (RRUtility.IsPointNotOnCamera_Simple(weaponPhysicalObjectTransform.position))
                {
                    Destroy(weaponPhysicalObjectTransform.gameObject);
                    Destroy(weaponToDestroy.gameObject);
                    yield break;
                }
            }
            else
            {
                Destroy(weaponPhysicalObjectTransform.gameObject);
                Destroy(weaponToDestroy.gameObject);
            }

            yield return new WaitForSeconds(TimeToWaitAfterWeaponShutDownToDestroy);
        }
    }

    /// <summary>
    /// To be invoked when weapon disarmed or destroyed.
    /// </summary>
    /// <param name="weaponToShutDown">Weapon to shut down.</param>
    void ShutdownWeaponUnifiedBehavior(WeaponBase weaponToShutDown)
    {
        // Null is ignored. The current weapon is cancelled and cleared only when a
        // GeneralCombatController exists; without one, currentWeaponSelected keeps pointing at the
        // weapon.
        if(weaponToShutDown == null)
        {
            return;
        }

        if (weaponToShutDown == currentWeaponSelected)
        {
            GeneralCombatController combatController = GetComponent<GeneralCombatController>();

            if(combatController != null)
            {
                combatController.CancelCurrentCombatAction();

                currentWeaponSelected = null;
            }
        }

        // Branches on IsPlayerControlled rather than the IsPlayer checks used elsewhere. A weapon
        // without the matching controller is left as it is.
        if (associatedActor != null && associatedActor.IsPlayerControlled) //player rider
        {
            PlayerCombatController playerWeaponCombatController = weaponToShutDown.GetComponent<PlayerCombatController>();

            if(playerWeaponCombatController == null)
            {
                return;
            }

            playerWeaponCombatController.enabled = false;
        }
        else
        {
            AICombatControllerBase aiWeaponCombatController = weaponToShutDown.GetComponent<AICombatControllerBase>();

            if(aiWeaponCombatController == null)
            {
                return;
            }

            // Disabling a MonoBehaviour does not stop its running coroutines, so they are stopped
            // first.
            aiWeaponCombatController.StopAllCoroutines();
            aiWeaponCombatController.enabled = false;
        }
    }

    public void SetupStartingWeaponsForPlayerActor(List<WeaponBase> startingWeapons)
    {
        // A null list is ignored. Weapons are acquired in list order without the pickup message,
        // so a later weapon for a capped slot pushes out an earlier one, and name duplicates only
        // refill ammo. InitializeWeaponSelector must run first, because acquisition reads
        // associatedActor and the slot lists.
        if(startingWeapons == null)
        {
            return;
        }

        for(int i = 0; i < startingWeapons.Count; i++)
        {
            if(startingWeapons[i] != null)
            {
                AttemptToAcquireNewWeapon(startingWeapons[i], false);
            }
        }
    }

    public void ChooseAndSetupWeaponForAIActor()
    {
        // AI starting weapons take the same acquisition path. associatedActor.startingWeapons must
        // be non-null, and AI slot one holds up to 7 weapons before pushing one out.
        for(int i = 0; i < associatedActor.startingWeapons.Length; i++)
        {
            if(associatedActor.startingWeapons[i] != null)
            {
                AttemptToAcquireNewWeapon(associatedActor.startingWeapons[i], false);
            }
        }
    }

    /// <summary>
    /// Used for AI's mostly. Signifies to the weapon selector that currently selected weapon was knocked away from actor hand, completely disabling physical weapon and weapon in
    /// general.
    /// </summary>
    public void Disarmed()
    {
        // Returns when nothing is selected.
        if (currentWeaponSelected == null)
        {
            return;
        }

        currentWeaponSelected.DisableAttackAndDeflectWeaponColliders();

        if (currentWeaponSelected is ProjectileWeaponBase)
        {
            riderAnimationScript.SetAimingGunToggle(false);
        }

        // With zero wait the drop finishes at once, so the upward force below acts on a body that
        // is already non-kinematic.
        StartCoroutine(DropPhysicalWeaponObjectFromRidersBody(currentWeaponSelected, 0.0f));

        //Pushes rider weapon upwards
        if (currentWeaponSelected.PhysicalWeaponDroppedRigidbody)
        {
            // The direction is up minus the bike's forward and is not normalized. With forward (0,
            // 0, 1) it is (0, 1, -1), and a force of 6 gives an instant velocity change of (0, 6,
            // -6), about 8.5 m/s.
            Vector3 direction = (Vector3.up - associatedActor.RRBike.transform.forward);
            currentWeaponSelected.PhysicalWeaponDroppedRigidbody.AddForce(direction * KnockWeaponUpOnDisarmForce, ForceMode.VelocityChange);
        }

        // The weapon is neither shut down nor removed from the slot lists here; only the array
        // entry at IDofWeaponListCurrentlySelected is nulled. That id must be 0 to 15. For AI
        // selections made by SelectInitialWeapon, it is the weapon's array index.
        currentWeaponSelected = null;
        allWeaponsInInventory[IDofWeaponListCurrentlySelected] = null;
    }

    public void PlayCurrentWeaponSelectedSound()
    {
        // Plays only for players, and only when the saved settings turn sound effects on.
        if (associatedActor.IsPlayer)
        {
            if(SavedDataManager.Settings.sfxON)
            {
                WeaponSelectAudioSource.RRPlay(true);
            }
        }
    }
}
