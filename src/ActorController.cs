/*
 * Sits between an Actor and the player's input: it owns a GameplayInputAction that input sources
 * write into and exposes its values as read-only properties. InitializeController binds the actor
 * and subscribes to Overseer gameplay events, which raise or lower a suspension counter.
 * AllowInput is true only while that counter is zero and the allowInput flag is set.
 * ActuateController and DeactuateController switch the component's enabled state, and actuation
 * needs prior initialization. TeardownController deactuates first if needed, then reverses
 * initialization. Touch buttons call the PressAndRelease methods, which set a flag for one fixed
 * step and then clear it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This is the wedge between Actor and player input during gameplay and intended to be a similar construct to
/// rider control scripts
/// </summary>
public class ActorController : MonoBehaviour {
    private InputSource inputSource;
    private InputProvider inputProvider;

    /// <summary>
    /// Replaced by SetInputSource, so code holding this reference across a source change keeps the
    /// old object.
    /// </summary>
    public GameplayInputAction inputAction;
    
    /// <summary>
    /// Counts active suspensions from Overseer events: each ending or deactuating event adds one,
    /// and each starting or actuating event removes one. Example: initializing while gameplay mode
    /// is inactive and the Overseer is not actuated starts it at 2, and the two matching start
    /// events bring it back to 0.
    /// </summary>
    private int suspendInputCounter;
    private bool allowInput = true;
    /// <summary>
    /// Setting this false blocks input at once. Update also zeroes the counter every frame while it
    /// is false, so suspensions counted during that time are forgotten when it is set true again.
    /// </summary>
    public bool AllowInput {
        get {
            if (!allowInput) {
                return false;
            }

            return suspendInputCounter == 0;
        }

        set {
            allowInput = value;
        }
    }

    public Actor AssociatedActor { get; private set; }


    #region MonoBehaviorOverrides

    private void Awake () {
        // Keeps the component enabled only if InitializeController has already run; otherwise
        // Update stays off until ActuateController enables it.
        base.enabled &= IsControllerInitialized;

        // A fresh action object starts with every axis at zero and every button false.
        inputAction = new GameplayInputAction();
    }
    
    private void Update () {
        // Escape pauses only for a player actor, only with input allowed, and only after the
        // tutorial HUD has been viewed.
        if (AllowInput && SavedDataManager.playerSave.tutorialHUDViewed && AssociatedActor != null && AssociatedActor.IsPlayer && Input.GetKeyDown(KeyCode.Escape)) // allow pause
		{
			if (Mission.IsMissionActuated) { // still avoid the main menu

                    Manager<Overseer>.Instance.SetPauseState(true, AssociatedActor.AssociatedPlayer, 0.25f);
			        GUIManager.PauseMenu.Show();            
			}
		}
        
        if (!allowInput) {
            suspendInputCounter = 0;
        }   
    }
    #endregion

    #region Initialization

    public bool IsControllerInitialized { get; private set; }
    
    public void InitializeController(Actor actor) {
        // Repeat calls return early, so the events are subscribed once per initialization.
        if (IsControllerInitialized) {
            return;
        }
        // Seeds the counter with one suspension for each condition not yet met, matching the later
        // start and actuate events that decrement it.
        if (!Overseer.IsGameplayModeActive) {
            suspendInputCounter++;
        }
        if (!Manager<Overseer>.Instance.IsActuatedForGameplay) {
            suspendInputCounter++;
        }

        // These events are static, so TeardownController must remove these same handlers or the
        // events keep referring to this component.
        Overseer.GameplayModeStartingAction += GameplayModeStartingHandler;
        Overseer.GameplayModeEndingAction += GameplayModeEndingHandler;
        Overseer.RRDeactuatingGameplayAction += DeactuatingGameplayHandler;
        Overseer.RRActuatingGameplayAction += ActuatingGameplayHandler;
        
        AssociatedActor = actor;
        IsControllerInitialized = true;
    }

    /// <summary>
    /// Deactuates first if needed, so the component is disabled before its references are cleared.
    /// </summary>
    public void TeardownController() {
        if (!IsControllerInitialized) {
            return;
        }

        if (IsControllerActuated) {
            SGF.Debuger.Log($"Init-{GetType()} Attempting to teardown '{name}' but it is activated. Attempting implicit deactivation.");            
            DeactuateController();
        }
        
        if (inputProvider != null) {
            inputProvider.Teardown();            
        }
        
        Overseer.GameplayModeStartingAction -= GameplayModeStartingHandler;
        Overseer.GameplayModeEndingAction -= GameplayModeEndingHandler;
        Overseer.RRDeactuatingGameplayAction -= DeactuatingGameplayHandler;
        Overseer.RRActuatingGameplayAction -= ActuatingGameplayHandler;
        // Zeroed so that a later InitializeController reseeds it from the Overseer's state at that
        // time.
        suspendInputCounter = 0;

        inputProvider = null;
        AssociatedActor = null;
        IsControllerInitialized = false;
    }

    #endregion
    
    #region Activation & Deactivation

    public bool IsControllerActuated { get; private set; }
    
    public void ActuateController() {
        if (IsControllerActuated) {
            // no change - already actuated
            return;
        }

        // Initialization must come first because AssociatedActor and the event subscriptions are
        // set up there.
        if (!IsControllerInitialized) {
            SGF.Debuger.LogError($"Init-{GetType()} Attempting to actuate '{name}' but it is not initialized. Cannot implicitly initialize, references are required");            
            return;
        }

        // Enabling the component starts Update, which handles the pause key and the counter reset.
        base.enabled = true;
        IsControllerActuated = true;
    }

    public void DeactuateController() {
        if (!IsControllerActuated) {
            // no change - already deactuated
            return;
        }

        base.enabled = false;
        IsControllerActuated = false;
    }

    #endregion

    public void SetInputSource(InputSource source) {
        // Any previous provider is torn down and the action object is replaced. Values written to
        // the old object, for example by mobile controls wired earlier, no longer reach this
        // controller's properties.
        inputSource = source;

        // remove input source 
        if (inputProvider != null) {
            inputProvider.Teardown();
        }
        inputAction = new GameplayInputAction();
        
        switch (source) {
            // Installs nothing; external code writes into inputAction directly.
            case InputSource.Writeable:
                break;
            case InputSource.AcceleromaterAndButton:
                // The mobile controls must be on the same GameObject; they get the new action
                // object to write into and a reference back to this controller.
                MobileControls mobileControls = GetComponent<MobileControls>();
                mobileControls.inputAction = inputAction;
                mobileControls.actorController = this;
                mobileControls.enabled = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The four handlers are symmetric: starts and actuations decrement, endings and deactuations
    /// increment. An unmatched start can push the counter below zero, and that also keeps
    /// AllowInput false.
    /// </summary>
    private void GameplayModeStartingHandler() {
        suspendInputCounter--;
    }
    
    private void GameplayModeEndingHandler()
    {
        suspendInputCounter++;
    }

    //We don't want to be riding, falling down, or able to attack when we're in one of the brief slow-downs that happens during a game mode
    // switch (i.e. mission switch)
    private void DeactuatingGameplayHandler()
    {
        suspendInputCounter++;
    }

    private void ActuatingGameplayHandler()
    {
        suspendInputCounter--;
    }

    
    // Due to touch elements being registered on touch input, we use the methods below to trigger virtual attack button press/release. 
   
    public void AttackLeft_PressAndRelease() {
        StartCoroutine (AttackLeftButtonPressAnRelease ());
    }

    public void AttackRight_PressAndRelease() {
        StartCoroutine (AttackRightButtonPressAnRelease ());
    }

    public void Deflect_PressAndRelease() {
        StartCoroutine (DeflectButtonPressAndRelease());
    }

    public void Kick_PressAndRelease() {
        StartCoroutine (KickButtonPressAndRelease ());
    }

    // Virtual button press and release coroutines
    private IEnumerator AttackLeftButtonPressAnRelease() {
        inputAction.AttackLeft = true;
        yield return new WaitForSeconds (Time.fixedDeltaTime);
        inputAction.AttackLeft = false;
    }

    private IEnumerator AttackRightButtonPressAnRelease() {
        inputAction.AttackRight = true;
        yield return new WaitForSeconds (Time.fixedDeltaTime);
        inputAction.AttackRight = false;
    }

    private IEnumerator DeflectButtonPressAndRelease() {
        inputAction.Deflect = true;
        yield return new WaitForSeconds (Time.fixedDeltaTime);
        inputAction.Deflect = false;
    }

    private IEnumerator KickButtonPressAndRelease() {
        inputAction.Kick = true;
        yield return new WaitForSeconds (Time.fixedDeltaTime);
        inputAction.Kick = false;
    }


    #region Actions
    
    /// <summary>
    /// Each of these properties reads the current inputAction, so they follow it when
    /// SetInputSource replaces it.
    /// </summary>
    public float Vertical {
        get {
            return inputAction.Vertical;
        }
    }
    
    public float Horizontal {
        get {
            return inputAction.Horizontal;
        }
    }
    
    public float Brake {
        get {
            return inputAction.Brake;
        }
    }
    
    public float Gas {
        get {
            return inputAction.Gas;
        }
    }

    public float Reverse {
        get {
            return inputAction.Reverse;
        }
    }
    
    public bool PunchLeft {
        get {
            return inputAction.PunchLeft;
        }
    }
    
    public bool PunchRight {
        get {
            return inputAction.PunchRight;
        }
    }
    
    public bool KickLeft {
        get {
            return inputAction.KickLeft;
        }
    }
    
    public bool KickRight {
        get {
            return inputAction.KickRight;
        }
    }
    
    public bool Attack {
        get {
            return inputAction.Attack;
        }
    }
    
    public bool AttackLeft {
        get {
            return inputAction.AttackLeft;
        }
    }
    
    public bool AttackRight {
        get {
            return inputAction.AttackRight;
        }
    }
    
    public bool Kick {
        get {
            return inputAction.Kick;
        }
    }
    
    public bool Deflect {
        get {
            return inputAction.Deflect;
        }
    }
    
    public bool NitroDown {
        get {
            return inputAction.NitroDown;
        }
    }
    
    public bool NitroPress {
        get {
            return inputAction.NitroPress;
        }
    }
    
    public bool MeleeAttack
    {
        get
        {
            return inputAction.MeleeAttack;
        }
    }

    public bool RangedAttack
    {
        get
        {
            return inputAction.RangedAttack;
        }
    }
    public bool SwitchMeleeWeapon
    {
        get
        {
            return inputAction.SwitchMeleeWeapon;
        }
    }

    public bool RangedAttackClick
    {
        get
        {
            return inputAction.RangedAttackClick;
        }
    }

    public bool MeleeAttackDown {
        get {
            return inputAction.MeleeAttackDown;
        }
    }

    #endregion
}
