/*
 * Holds inspector-tuned percentage chances, each limited to 0–100 in the editor, for a tank boss's
 * single and double sweeping shots, its four- or six-missile volleys, and stopping.
 */
using UnityEngine;

public class TankBossAISetting : MonoBehaviour {
    [Range(0f, 100f)] public float percentChanceToShootFromLeftToRight_Single;
    [Range(0f, 100f)] public float percentChanceToShootFromRightToLeft_Single;
    [Range(0f, 100f)] public float percentChanceToShootFromLeftToRight_Double;
    [Range(0f, 100f)] public float percentChanceToShootFromRightToLeft_Double;

    [Range(0f, 100f)] public float percentChanceToLaunchMissie_4Times;
    [Range(0f, 100f)] public float percentChanceToLaunchMissile_6Times;
    [Range(0f, 100f)] public float percentChanceToStop;

}
