// Stand-in for NGUI: UIButtonScale, the hover/press scale effect (only looked up by the game).
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
}
