/// <summary>
/// Tracks a two-stage lifecycle for a damage-receiving collider: initialization, which stores the
/// health tracker even if the hook fails, then actuation. Each public step returns true at once
/// when already in its target state, and otherwise records the result of a virtual hook; the
/// default hooks return true. Teardown deactuates first when needed and keeps the initialized state
/// if deactuation fails, while deactuation stores the inverse of its hook's result.
/// </summary>
public class HPColliderScript : CosmeticOnlyColliderScript
{
    public HealthTracker RRHealthTracker { get; private set; }
    public bool IsHpColliderInitialized { get; private set; }
    
    public float damageAmplifyFactor;

    public bool InitializeHpCollider(HealthTracker health)
    {
        if (IsHpColliderInitialized)
            return true;

        RRHealthTracker = health;

        IsHpColliderInitialized = AttemptInitializeHpCollider();
        return IsHpColliderInitialized;
    }

    protected virtual bool AttemptInitializeHpCollider()
    {
        return true;
    }

    public bool IsHpColliderActuated { get; private set; }

    public bool ActuateHpCollider()
    {
        if (IsHpColliderActuated)
            return true;

        IsHpColliderActuated = AttemptActuateHpCollider();
        return IsHpColliderActuated;
    }

    protected virtual bool AttemptActuateHpCollider()
    {
        return true;
    }

    public bool TeardownHpCollider()
    {
        if (!IsHpColliderInitialized)
            return true;

        if (IsHpColliderActuated && !DeactuateHpCollider())
            return false;

        IsHpColliderInitialized = false;
        return !IsHpColliderInitialized;
    }

    public bool DeactuateHpCollider()
    {
        if (!IsHpColliderActuated)
            return true;

        IsHpColliderActuated = !AttemptDeactuateHpCollider();
        return !IsHpColliderActuated;
    }

    protected virtual bool AttemptDeactuateHpCollider()
    {
        return true;
    }
}
