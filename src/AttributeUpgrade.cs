using System;

/// <summary>
/// One upgrade step of a rider attribute: how much it adds and what it costs.
/// </summary>
[Serializable]
public class AttributeUpgrade
{
	public float amount;
	public int price;
}
