/*
 * Holds the uGUI Text used to display an explosive countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExplosiveCountdownText : MonoBehaviour
{
	[Tooltip("Our uGUI text object that displays the actual text of our countdown")]
	public Text textElement;
}
