// Stand-in for the Doodle UI-window framework: UIWindowBase, named only in a delegate signature in src/.
using UnityEngine;

namespace Doodle
{
	public class UIWindowBase : MonoBehaviour
	{
	}
}
