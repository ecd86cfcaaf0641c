// Stand-in for NGUI: UIAtlas, the sprite sheet a UISprite refers to (only passed around by the game).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
