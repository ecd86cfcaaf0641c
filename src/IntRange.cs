/*
 * Serializable pair of integer bounds, stored as given without ordering checks.
 */
using System;

[Serializable]
public struct IntRange
{
    public int min;
    public int max;

    public IntRange(int min, int max)
    {
        this.min = min;
        this.max = max;
    }
}
