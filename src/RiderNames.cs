using RUL;
using UnityEngine;

/// <summary>
/// The names that generated riders draw from, a list for each gang and one for riders of none.
/// </summary>
public class RiderNames : ScriptableObject
{
	public string[] jackalNames;
	public string[] phantomNames;
	public string[] reaperNames;
	public string[] sigmaNames;
	public string[] copNames;
	[Tooltip("Names for riders who belong to no gang.")]
	[SerializeField] private string[] nonGangAssociatedNames;

	public string RandomNonGangAssociatedNames
	{
		get
		{
			if (nonGangAssociatedNames == null || nonGangAssociatedNames.Length == 0)
			{
				return string.Empty;
			}
			return Rul.RandElement(nonGangAssociatedNames);
		}
	}
}
