/// <summary>
/// A navigation button (done, back) of a store player region.
/// </summary>
public class GUINavButton : GUIInteractable
{
}
