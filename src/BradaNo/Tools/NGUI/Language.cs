/*
 * UI languages numbered from English at 0; several members carry a Description attribute with a
 * longer display name naming the region or script.
 */
using System.Resources;
using System.Xml.Serialization;
using System.Linq.Expressions;

namespace BradaNo.Tools.NGUI
{
	public enum Language
	{
		English = 0,
		Russian,
		[System.ComponentModel.Description("Chinese (Simplified)")]
		Chinese,
		Spanish,
		[System.ComponentModel.Description("French (France)")]
		French,
		[System.ComponentModel.Description("German (Germany)")]
		German,
		[System.ComponentModel.Description("Portuguese (Brazil)")]
		Portuguese,

	}

}
