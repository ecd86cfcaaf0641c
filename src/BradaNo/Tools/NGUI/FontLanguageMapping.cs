/*
 * Serializable editor entry pairing a Language with font and size overrides, both initially
 * untoggled.
 */
using UnityEngine;

namespace BradaNo.Tools.NGUI
{
	[System.Serializable]
	public class FontLanguageMapping
	{
		#region Editor Fields

		public Language Language;
		public ToggledFont font = new ToggledFont(null, false);
		public ToggledInt fontSize = new ToggledInt(0, false);

		#endregion
	}
}
