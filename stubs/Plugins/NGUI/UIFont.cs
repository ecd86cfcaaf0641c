// Stand-in for NGUI: UIFont, the bitmap font a UILabel refers to (only passed around by the game).
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
