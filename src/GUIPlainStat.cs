using UnityEngine;

/// <summary>
/// One stat row: its name, and its value as a number and as a bar filled to the value (1 is full).
/// </summary>
public class GUIPlainStat : MonoBehaviour
{
	[SerializeField]
	[Tooltip("Shows the stat's name")]
	private UILabel nameLabel;

	[SerializeField]
	[Tooltip("Shows the value as a number")]
	private UILabel valueLabel;

	[SerializeField]
	[Tooltip("Filled to the value; values above 1 fill it")]
	private UISprite valueBar;

	public void Initialize(string name, float value)
	{
		nameLabel.text = name;
		SetValue(value);
	}

	public void SetValue(float value)
	{
		valueLabel.text = value.ToString("0.0");
		valueBar.fillAmount = Mathf.Clamp01(value);
	}
}
