/*
 * Serializable record that binds an action name to an input name, with optional invert and
 * double-tap flags and an optional negative input with its own invert flag. The constructor turns
 * any input object into its string form, IsValid checks only the action name, IsSameInput matches
 * bindings that share either the same primary input or the same negative input, and ToString
 * builds a readable summary.
 */
using System;

namespace BradaNo.Tools.Input
{
    [Serializable]
    public struct InputBinding
    {
        public string action;
        public string input;
        public bool invert;
        public bool doubleTap;

        public string negativeInput;
        public bool negativeInvert;

        /// <summary>
        /// Inputs are taken as objects and stored as their ToString text, so any value with a
        /// readable ToString can be passed; a null input stays null instead of becoming a string.
        /// </summary>
        public InputBinding(string action, object input, object negativeInput = null, bool invert = false, bool negativeInvert = false, bool doubleTap = false)
        {
            this.action = action;
            this.input = input == null ? null : input.ToString();
            this.invert = invert;
            this.doubleTap = doubleTap;

            this.negativeInput = negativeInput == null ? null : negativeInput.ToString();
            this.negativeInvert = negativeInvert;
        }

        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(action); }
        }

        /// <summary>
        /// Two bindings match on their primary input only when input, doubleTap and invert all
        /// agree; a negative match needs both negative inputs non-empty and equal, with equal
        /// negativeInvert, so two bindings without negative inputs never match through that branch.
        /// </summary>
        public bool IsSameInput(InputBinding other)
        {
            return
                (input == other.input && doubleTap == other.doubleTap && invert == other.invert) ||
                (!string.IsNullOrEmpty(negativeInput) && !string.IsNullOrEmpty(other.negativeInput) && negativeInput == other.negativeInput && negativeInvert == other.negativeInvert);
        }

        /// <summary>
        /// Example: action "Move", input "W", invert true, negativeInput "S", negativeInvert true
        /// gives "Action: Move, Input: W (Invert), S (Invert)"; with an empty input the result is
        /// "Action: Move, Input:, S (Invert)".
        /// </summary>
        public override string ToString()
        {
            string str = string.Format("Action: {0}, Input:", action);

            if (!string.IsNullOrEmpty(input))
            {
                str += " " + input;
                if (invert || doubleTap)
                {
                    str += " (";

                    if (invert)
                    {
                        str += "Invert";
                        if (doubleTap)
                        {
                            str += ", ";
                        }
                    }

                    if (doubleTap)
                    {
                        str += "DoubleTap";
                    }

                    str += ")";
                }
            }

            if (!string.IsNullOrEmpty(negativeInput))
            {
                str += ", " + negativeInput;
                if (negativeInvert)
                {
                    str += " (Invert)";
                }
            }

            return str;
        }
    }
}
