/*
 * Turns an int into a bool, where only values above zero count as true.
 */
using UnityEngine;

public static class IntExtensions 
{
    public static bool ToBool(this int intValue)
    {
        if (intValue > 0) return true;
        return false;
    }
}
