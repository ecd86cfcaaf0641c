/// <summary>
/// Empty base type for input-state objects such as GameplayInputAction.
/// </summary>
public abstract class InputAction {
}
