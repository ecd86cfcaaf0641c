/*
 * Asset base reporting whether something is locked, with hint and unlocked text.
 */
using UnityEngine;

public abstract class LockCondition : ScriptableObject {

    public abstract bool IsLocked { get; }
    public abstract string UnlockHint { get; }
    public abstract string UnlockedText { get; }
}
