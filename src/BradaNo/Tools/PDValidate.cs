/*
 * Static condition checks that return whether a check passed and hand the message and Unity
 * context object to Failed when it did not.
 */
using System.Diagnostics;
using SGF;
using UnityEngine;

namespace BradaNo.Tools
{
    /// <summary>
    /// PDValidate provides utilities for validating conditions in tests and other debugging scenarios.
    /// </summary>
    public static class PDValidate
    {
        /// <summary>
        /// Returns the condition unchanged, so callers can both report and branch on it.
        /// </summary>
        [DebuggerStepThrough]
        public static bool IsTrue(bool condition, string message, Object context)
        {
            if (!condition)
            {
                Failed(message, context);
                return false;
            }
            return true;
        }

        [DebuggerStepThrough]
        public static bool IsFalse(bool condition, string message, Object context)
        {
            return !IsTrue(condition, message, context);
        }

        /// <summary>
        /// The class constraint makes == a reference comparison here, so only a real null reference
        /// counts as failing.
        /// </summary>
        [DebuggerStepThrough]
        public static bool IsNotNull<T>(T obj, string message, Object context) where T : class
        {
            if (obj == null)
            {
                Failed(message, context);
                return false;
            }
            return true;
        }

        [DebuggerStepThrough]
        private static void Failed(string message, Object context)
        {
        }
    }
}
