/*
 * Turns device tilt and on-screen button events into values on a shared GameplayInputAction. Start
 * sets Gas to defaultGas, and it stays there unless other code changes it. Update steers from the
 * accelerometer's x axis each frame while actorController allows input. Button handlers either
 * hold a flag between their Down and Up events, or start a coroutine that raises a flag and clears
 * it after the end of the frame or the next physics step, giving gameplay code a short pulse.
 * steering and the low-pass and tilt helpers compute averaged, smoothed or normalised tilt into
 * private fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuavaVan;
using UnityEngine.EventSystems;

public class MobileControls : MonoBehaviour
{
    /// <summary>
    /// Assumes 60 accelerometer samples per second; with the one-second kernel below, the filter
    /// factor is 1/60 ≈ 0.0167.
    /// </summary>
    static float AccelerometerUpdateInterval = 1.0f / 60.0f;
    // The greater the value of LowPassKernelWidthInSeconds, the slower the
    // filtered value will converge towards current input sample (and vice versa).
    static float LowPassKernelWidthInSeconds = 1.0f;

    /// <summary>
    /// Each LowPassFilterAccelerometer call moves the stored value about 1.7% of the way to the
    /// current reading.
    /// </summary>
    float LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;
    Vector3 lowPassValue = Vector3.zero;
    public GameplayInputAction inputAction;
    [HideInInspector]
    public ActorController actorController;
    public float defaultGas = 1;
    int preAllOfGravities = 0;
    /// <summary>
    /// Ring buffer of the last four quantised x readings; preAllOfGravities is their running sum,
    /// kept by adding each new reading and subtracting the one it overwrites.
    /// </summary>
    int[] gravityQueue = new int[4] { 0, 0, 0, 0 }; 
    int gravityQueueIndex = 0;
    float accelerationTest = 0;
    float sideTilt = 0;

    // Use this for initialization
    void Start()
    {
        // 초기 가속값 설정(saving)
        lowPassValue = UnityEngine.Input.acceleration;

        inputAction.Vertical = defaultGas;
        inputAction.Gas = defaultGas;
    }

    Vector3 LowPassFilterAccelerometer()
    {
        lowPassValue = Vector3.Lerp(lowPassValue, UnityEngine.Input.acceleration, LowPassFilterFactor);
        return lowPassValue;
    }

    public void steering(Vector3 g)
    {
        // Readings are scaled by 64 and truncated, so x = 0.5 gives 32 and x = -0.01 gives 0.
        int gr = (int)(g.x * 64.0);
        int allOfGravities = preAllOfGravities + gr - gravityQueue[gravityQueueIndex];

        gravityQueue[gravityQueueIndex] = gr;
        gravityQueueIndex = (gravityQueueIndex + 1) % 4;
        preAllOfGravities = allOfGravities;

        // Integer division by 4 truncates before the float division: readings 32, 32, 32 and 33
        // sum to 129, 129 / 4 = 32, and 32 / 64 = 0.5.
        accelerationTest = allOfGravities / 4 / 64.0f;
    }

    void TiltInput()
    {
        float _rollAngle = 0;

        // A zero reading leaves the angle at 0, which gives sideTilt 0.
        if (UnityEngine.Input.acceleration != Vector3.zero)
        {
            // Roll angle in degrees, from the direction of gravity in the device's x/y plane.
            _rollAngle = Mathf.Atan2(UnityEngine.Input.acceleration.x, -UnityEngine.Input.acceleration.y) * Mathf.Rad2Deg;
        }

        // Now normalize value from 0 to 1.
        float normalizedTilt = Mathf.InverseLerp(-25.0f, 25.0f, _rollAngle);
        // InverseLerp clamps, so tilts beyond ±25° give -1 or 1; 12.5° gives 0.75 and then 0.5.
        sideTilt = (normalizedTilt * 2f) - 1f;   // Map from -1 to 1.
    }

    // Update is called once per frame
    void Update()
    {
        // While input is blocked, the last written values stay in inputAction rather than being
        // reset.
        if (!actorController.AllowInput) return;

        // Uses the raw x reading times 1.5 rather than the averaged or filtered values, so
        // readings past about 0.67 give a Horizontal above 1.
        inputAction.Horizontal = UnityEngine.Input.acceleration.x * 1.5f;
        steering(UnityEngine.Input.acceleration);

        // J and K give one-frame Deflect and Kick pulses, since GetKeyDown is true only on the
        // press frame.
        if (UnityEngine.Input.GetKeyDown(KeyCode.J))
        {
            inputAction.Deflect = true;
        }
        else
        {
            inputAction.Deflect = false;
        }
        if (UnityEngine.Input.GetKeyDown(KeyCode.K))
        {
            inputAction.Kick = true;
        }
        else
        {
            inputAction.Kick = false;
        }
	}

    public void OnRestBtnClick()
    {
        // Clears the pause state first, then restarts the mission.
        Manager<Overseer>.Instance.SetPauseState(false, null, 0.25f);
        GameMode.Current.RestartMission();
    }

    public void OnRangedAttackBtnDown( BaseEventData baseEventData )
    {
        // The tutorial event is sent on every press until tutorialHUDViewed is set.
        if( SavedDataManager.playerSave.tutorialHUDViewed == false )
        {
            MSingleton<FlurryAnalysis>.Instance.TutorialShowEvent( 3 );
        }

        WeaponSelector weaponSelector = GameMode.Current.Player.actor.UnchangingElements.myWeaponSelectScript;

        // With a melee weapon selected, the press pulses RangedAttack for a frame and then sets
        // Attack. With any other weapon, Attack is set at once and RangedAttackClick is pulsed. In
        // both cases OnRangedAttackBtnUp clears Attack.
        if( weaponSelector.currentWeaponSelected is SwingableMeleeWeapon )
        {
			StartCoroutine(PressAndReleaseRangeBtn());
        }
        else
        {
            inputAction.Attack = true;

			StartCoroutine(PressAndReleaseRangeBtn_ForDiscontinuously());
        }
    }

    public void OnRangedAttackBtnUp( BaseEventData baseEventData )
    {
        inputAction.Attack = false;
    }

    IEnumerator PressAndReleaseRangeBtn()
    {
		inputAction.RangedAttack = true;
        // WaitForEndOfFrame resumes after the current frame is rendered, so the flag stays true
        // through that frame's Update calls.
        yield return new WaitForEndOfFrame();
        inputAction.RangedAttack = false;
        inputAction.Attack = true;
    }

    IEnumerator PressAndReleaseRangeBtn_ForDiscontinuously()
    {
		inputAction.RangedAttackClick = true;
        yield return new WaitForEndOfFrame();
        inputAction.RangedAttackClick = false;
    }

    public void OnMeleeAttckBtnDown( BaseEventData baseEventData )
    {
        // Pulses Attack and MeleeAttack for one frame, while MeleeAttackDown stays true until the
        // button is released.
        StartCoroutine(PressAndReleaseAttackButton());
        inputAction.MeleeAttackDown = true;
    }

    public void OnMeleeAttackBtnUp( BaseEventData baseEventData )
    {
        inputAction.MeleeAttackDown = false;
    }

    IEnumerator PressAndReleaseAttackButton()
    {
        inputAction.Attack = true;
        inputAction.MeleeAttack = true;
        yield return new WaitForEndOfFrame();
        inputAction.Attack = false;
        inputAction.MeleeAttack = false;
    }

    public void OnNitroBtnDown( BaseEventData baseEventData )
    {
        OnNitroBtnClick();

		inputAction.NitroDown = true;
    }

    public void OnNitroBtnUp( BaseEventData baseEventData )
    {
        inputAction.NitroDown = false;
    }

    private void OnNitroBtnClick()
    {
        StartCoroutine(ShowNitroFX());
    }

    IEnumerator ShowNitroFX()
    {
        inputAction.NitroPress = true;
        // Held until the next physics step, so code running in FixedUpdate can see the press.
        yield return new WaitForFixedUpdate();
        inputAction.NitroPress = false;
    }

    public void OnSwitchMeleeWpnBtnClick()
    {
        // Each click gives a one-frame SwitchMeleeWeapon pulse.
        StartCoroutine(PressAndReleaseSwitchMeleeWpnBtn());
    }

    IEnumerator PressAndReleaseSwitchMeleeWpnBtn()
    {
        inputAction.SwitchMeleeWeapon = true;
        yield return new WaitForEndOfFrame();
        inputAction.SwitchMeleeWeapon = false;
    }
}
