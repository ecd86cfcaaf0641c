using System;
using System.Linq.Expressions;
using UnityEngine.SocialPlatforms;

namespace BradaNo.Tools
{
    /// <summary>
    /// General helpers for reading member expressions and wrapping values into a range.
    /// </summary>
    public static class PDUtility
    {
        /// <summary>
        /// Finds all matching item names + values in a lambda expression. This can be used for things
        /// like setting event data. The lambda can't contain any assignments, but simply acts as an
        /// indicator of which member names/values to fetch.  So you can do: 
        /// 
        /// string test = PDUtility.GetMemberString( () => SomeClass.someMember );
        /// </summary>
        public static string GetMemberString<T>(Expression<Func<T>> expression)
        {
            return GetMemberName(expression) + ": " + GetMemberValue(expression);
        }

        public static string GetMemberValue<T>(Expression<Func<T>> expression)
        {
            // The expression is compiled on every call, which is costly if done per frame.
            return expression.Compile().Invoke().NullSafeToString();
        }

        public static string GetMemberName<T>(Expression<Func<T>> expression)
        {
            MemberExpression me = expression.Body as MemberExpression;

            if (me != null)
            {
                return me.Member.Name;
            }

            // Anything other than a plain member access, such as a method call, gives this fixed
            // text instead of a name.
            return "Expression is not a MemberExpression";
        }

        /// <summary>
        /// Wraps the given value on integer ranges.
        /// </summary>
        public static int Wrap(int value, int min, int max)
        {
            // Wraps into the inclusive range [min, max]. For example, Wrap(11, 1, 10) gives 1 and
            // Wrap(0, 1, 10) gives 10. Adding max before the second % keeps negative remainders in
            // range.
            value -= min;
            max -= min - 1;
            value = (value % max + max) % max;
            value += min;
            return value;
        }

        /// <summary>
        /// Wraps the given value on floating ranges.
        /// </summary>
        public static float Wrap(float value, float min, float max)
        {
            // Wraps into [min, max), where max maps back to min. For example, Wrap(370, 0, 360)
            // gives 10. If min equals max, the division by zero produces NaN.
            value -= min;
            max -= min;
            value = (value % max + max) % max;
            value += min;
            return value;
        }
    }
}
