using BradaNo.Tools;
using UnityEngine;

namespace BradaNo.Tools.NGUI
{
    //Creates a GUI text state script that can be attached to UI objects.
    [RequireComponent(typeof(UILabel))]
    public class GUITextState : MonoBehaviour, IGUIStateful
    {
        /// <summary>
        /// Name passed to every ToggledString; only the normal style starts enabled.
        /// </summary>
        public const string Unique = "Unique";
        // The cached label 
        [SerializeField, HideInInspector]
        private UILabel cachedLabel;

        // ToggledStrings for possible GUI states. 
        public ToggledString normalStyle = new ToggledString(Unique, true);
        public ToggledString selectedStyle = new ToggledString(Unique, false);
        public ToggledString pressedStyle = new ToggledString(Unique, false);
        public ToggledString disabledStyle = new ToggledString(Unique, false);

        public UILabel Label
        {
            get
            {
                if (cachedLabel == null)
                {
                    //Calls on the base instance of GetComponent to initialize the label.
                    cachedLabel = GetComponent<UILabel>();
                }

                return cachedLabel;
            }
        }

        /// <summary>
        /// A state whose style is turned off leaves the label exactly as it was.
        /// </summary>
        public void GoToState(GUIState state)
        {
            //Applies the style enabled for the given state.
            switch (state)
            {
                case GUIState.Normal:

                    if (normalStyle.enabled)
                    {
                        ApplyStyle(normalStyle.value);
                    }

                    break;
                case GUIState.Selected:

                    if (selectedStyle.enabled)
                    {
                        ApplyStyle(selectedStyle.value);
                    }

                    break;
                case GUIState.Pressed:

                    if (pressedStyle.enabled)
                    {
                        ApplyStyle(pressedStyle.value);
                    }

                    break;
                case GUIState.Disabled:

                    if (disabledStyle.enabled)
                    {
                        ApplyStyle(disabledStyle.value);
                    }

                    break;
                default:
                    // Returning only logs; an unknown state leaves the label unchanged.
                    SGF.Debuger.LogError(string.Format("Unimplemented: {0}: {1}", state.GetType(), state));
                    return;
            }
        }

        public void ApplyStyle(string styleName)
        {
            // Styles come from the Overseer's shared text style data, so applying a style by name
            // needs an Overseer in the scene.
            Overseer overseer = Overseer.GetInstance();
            if (overseer == null)
            {
                SGF.Debuger.LogError("Unable to find overseer");
                return;
            }

            TextStylesContainer container = overseer.TextStyleData;
            //Attempts to find the style we want to apply. 
            ApplyStyle(container.FindStyle(styleName));
        }

        /// <summary>
        /// Only the parts the style enables are copied onto the label; the rest keep their current
        /// values, so styles can be stacked.
        /// </summary>
        public void ApplyStyle(TextStyle style)
        {

            ////Bail if the style wasn't found.
            if (style == null)
            {
                return;
            }

            if (style.font.enabled)
            {
                //Sets the bitmap font.
                this.Label.bitmapFont = style.font.value;
            }
            if (style.fontSizeLocalized.enabled)
            {
                //Sets the fontsize.
                this.Label.fontSize = style.fontSizeLocalized.value;
            }
            if (style.fontColor.enabled)
            {
                //Sets the font color.
                this.Label.color = style.fontColor.value;
            }
            if (style.overflowMethod.enabled)
            {
                //Sets text overflow method.
                this.Label.overflowMethod = style.overflowMethod.value;
            }
            if (style.keepCrispWhenShrunk.enabled)
            {
                //Set keepCrispWhenShrunk on/off.
                this.Label.keepCrispWhenShrunk = (style.keepCrispWhenShrunk.value);
            }
            if (style.maxLineCount.enabled)
            {
                //Sets max number of lines to be shown.
                this.Label.maxLineCount = style.maxLineCount.value;
            }
            if (style.spacingX.enabled)
            {
                //sets the horizontal spacing betweenn characters.
                this.Label.spacingX = style.spacingX.value;
            }
            if (style.spacingY.enabled)
            {
                //Sets the vertical spacing between lines.
                this.Label.spacingY = style.spacingY.value;
            }
            if (style.height.enabled)
            {
                //Height.
                this.Label.height = style.height.value;
            }
            if (style.width.enabled)
            {
                //Width.
                this.Label.width = style.width.value;
            }
            if (style.pivot.enabled)
            {
                //Pivot.
                this.Label.pivot = style.pivot.value;
            }
            if (style.useGradient.enabled)
            {
                //Use Gradient.
                this.Label.applyGradient = (style.useGradient.value);
            }
            if (style.gradientTop.enabled)
            {
                //Gradient Top.
                this.Label.gradientTop = (style.gradientTop.value);
            }
            if (style.gradientBottom.enabled)
            {
                //Gradient Bottom.
                this.Label.gradientBottom = (style.gradientBottom.value);
            }
            if (style.effect.enabled)
            {
                //Effect.
                this.Label.effectStyle = (style.effect.value);
            }
            if (style.effectColor.enabled)
            {
                //Effect Color.
                this.Label.effectColor = (style.effectColor.value);
            }
            if (style.effectDistance.enabled)
            {
                //Effect Distance.
                this.Label.effectDistance = (style.effectDistance.value);
            }
            // Marks the label as changed once, after all fields are set, so NGUI rebuilds it once.
            Label.MarkAsChanged();
        }
    } // class GUITextState

} // namespace BradaNo.Tools.NGUI
