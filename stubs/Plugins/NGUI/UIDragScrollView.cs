// Stand-in for NGUI: UIDragScrollView, names the scroll view that dragging this object moves.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
