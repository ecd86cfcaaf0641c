// Stand-in for NGUI: UIButton, a clickable button (its state comes from UIButtonColor).
using UnityEngine;

public class UIButton : UIButtonColor
{
}
