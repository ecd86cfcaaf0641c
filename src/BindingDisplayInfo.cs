/// <summary>
/// How one input binding is shown on screen: a background, an overlay sprite or text, and whether
/// it is pressed twice.
/// </summary>
public class BindingDisplayInfo
{
	public string backgroundSpriteName;
	public string overlaySpriteName;
	public string overlayText;
	public bool isDoubleTap;
}
