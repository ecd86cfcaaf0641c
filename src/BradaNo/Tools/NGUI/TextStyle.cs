/*
 * Describes serializable NGUI label styles in which each setting is wrapped in a toggled value
 * that carries an enabled flag, so a style can choose which properties it overrides. TextStyle
 * keeps per-language lists for fonts and horizontal spacing beside its shared settings. Its
 * computed properties reduce those lists to one value by taking the English entry and falling back
 * to a shared field. TextStylesContainer is a ScriptableObject asset that holds the styles and
 * finds them by name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BradaNo.Tools.NGUI;
using BradaNo.Tools.Presentation;

namespace BradaNo.Tools.NGUI
{
	[System.Serializable]
	public class SpacingLanguageMapping
	{
	    public Language Language;
	    /// <summary>
	    /// Horizontal spacing that TextStyle.spacingX returns when this entry's Language is
	    /// English.
	    /// </summary>
	    public ToggledInt spacing = new ToggledInt();
	}

	[System.Serializable]
	public class TextStyle
	{
		[HiddenField]
		public string name;

		[Header("Font")]
	    public List<FontLanguageMapping> fonts = new List<FontLanguageMapping>();

	    /// <summary>
	    /// Keeps data serialized under the old field name font; the font property returns it only
	    /// when fonts has no English entry.
	    /// </summary>
	    [UnityEngine.Serialization.FormerlySerializedAs("font")]
		public ToggledFont oldFont = new ToggledFont();

		public ToggledInt fontSize = new ToggledInt();

		public ToggledColor fontColor = new ToggledColor();

		[Header("Misc")]
		public ToggledLabelOverflow overflowMethod = new ToggledLabelOverflow(UILabel.Overflow.ShrinkContent);
		public ToggledLabelCrispness keepCrispWhenShrunk = new ToggledLabelCrispness(UILabel.Crispness.Never);
		public ToggledInt maxLineCount = new ToggledInt();

		[SerializeField]
        public List<SpacingLanguageMapping> spacingXByLanguage = new List<SpacingLanguageMapping>();
		public ToggledInt spacingY = new ToggledInt();

		[Header("Size and Position")]
	    public ToggledInt width = new ToggledInt();
	    public ToggledInt height = new ToggledInt();
	    public ToggledPivot pivot = new ToggledPivot();

	    [Header("Gradient")]
	    public ToggledBool useGradient = new ToggledBool(false);
		public ToggledColor gradientTop = new ToggledColor();
		public ToggledColor gradientBottom = new ToggledColor();

		[Header("Effects")]
		public ToggledLabelEffect effect = new ToggledLabelEffect(UILabel.Effect.None);
		public ToggledColor effectColor = new ToggledColor();
		public ToggledVector2 effectDistance = new ToggledVector2();

		public TextStyle(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Resolves to the font of the first English entry in fonts, or to oldFont when the list
		/// has no English entry.
		/// </summary>
		public ToggledFont font
        {
            get
            {
                FontLanguageMapping language = fonts.FirstOrDefault(f => f.Language == Language.English);
                if (language == null)
                {
                    language = fonts.FirstOrDefault(f => f.Language == Language.English);
                }

                if (language == null)
                {
                    return oldFont;
                }
                return language.font;
            }
        }

        public ToggledInt fontSizeLocalized
        {
            get
            {
                FontLanguageMapping language = fonts.FirstOrDefault(f => f.Language == Language.English);
                if (language == null)
                {
                    language = fonts.FirstOrDefault(f => f.Language == Language.English);
                }

                if (language == null)
                {
                    return fontSize;
                }

                // A per-language size wins only when it is both enabled and non-zero: an English
                // entry with value 0 and enabled true still falls back to the shared fontSize.
                if (language.fontSize.value != 0 && language.fontSize.enabled)
                {
                    return language.fontSize;
                }

                return fontSize;
            }
        }

		public ToggledInt spacingX
		{
			get
			{
	            // With no spacing entries, a new enabled ToggledInt with value 0 is built on every
	            // call, so changes made to the returned object are not kept.
	            if (spacingXByLanguage == null || spacingXByLanguage.Count == 0)
	            {
					return new ToggledInt(enabled: true);
	            }


				SpacingLanguageMapping language = spacingXByLanguage.FirstOrDefault(s => s.Language == Language.English);
			    if (language == null)
			    {
			        language = spacingXByLanguage.FirstOrDefault(s => s.Language == Language.English);
			    }

			    if (language == null)
			    {
			        return new ToggledInt(enabled: true);
			    }

			    return language.spacing;
			}
		}
	}

	public class TextStylesContainer : ScriptableObject
	{
		public List<TextStyle> styles = new List<TextStyle>();

	    /// <summary>
	    /// Linear, case-sensitive search that returns the first style with that exact name, or null
	    /// when none matches.
	    /// </summary>
	    public TextStyle FindStyle(string styleName)
		{
			for (int i=0; i<styles.Count; i++)
			{
				if (styles[i].name == styleName)
				{
					return styles[i];
				}
			}
			return null;
		}
	}
}
