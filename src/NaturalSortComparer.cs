/*
 * Compares strings in natural order, so digit runs compare as numbers and "file9" comes before
 * "file10". Each string is split once into text and number parts and cached in a dictionary keyed
 * by the original string, so repeated comparisons during a sort skip the regex. Dispose clears
 * that cache and must come after the last comparison.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class NaturalSortComparer<T> : IDisposable, IComparer<string>
{
    private readonly bool isAscending;
    private Dictionary<string, string[]> table = new Dictionary<string, string[]>();

    public NaturalSortComparer(bool inAscendingOrder = true)
    {
        isAscending = inAscendingOrder;
    }

    int IComparer<string>.Compare(string x, string y)
    {
        if (x == y)
        {
            return 0;
        }

        string[] x1, y1;
        if (!table.TryGetValue(x, out x1))
        {
            // Spaces are removed before splitting, and the capturing group keeps the digit runs as
            // their own parts: "file10" becomes "file", "10" and a trailing empty part.
            x1 = Regex.Split(x.Replace(" ", string.Empty), "([0-9]+)");
            table.Add(x, x1);
        }

        if (!table.TryGetValue(y, out y1))
        {
            y1 = Regex.Split(y.Replace(" ", string.Empty), "([0-9]+)");
            table.Add(y, y1);
        }

        int a = 0;
        int returnVal;

        // The first differing part decides the order; "file9" against "file10" differs at "9"
        // versus "10", which PartCompare parses as 9 < 10.
        for (a = 0; a < x1.Length && a < y1.Length; a++)
        {
            if (x1[a] != y1[a])
            {
                returnVal = PartCompare(x1[a], y1[a]);
                return isAscending ? returnVal : -returnVal;
            }
        }
        // When all shared parts match, the string with more parts is ordered first in ascending
        // mode.
        if (y1.Length > x1.Length)
        {
            returnVal = 1;
        }
        else if (x1.Length > y1.Length)
        {
            returnVal = -1;
        }
        else
        {
            returnVal = 0;
        }

        return isAscending ? returnVal : -returnVal;
    }

    public int Compare(string x, string y)
    {
        return ((IComparer<string>)this).Compare(x, y);
    }

    private static int PartCompare(string left, string right)
    {
        int x, y;
        // Numeric comparison happens only if both parts parse as int; otherwise both fall back to
        // string CompareTo.
        if (!int.TryParse(left, out x))
        {
            return left.CompareTo(right);
        }

        if (!int.TryParse(right, out y))
        {
            return left.CompareTo(right);
        }

        return x.CompareTo(y);
    }

    public void Dispose()
    {
        table.Clear();
        table = null;
    }
}
