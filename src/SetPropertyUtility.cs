using System.Collections.Generic;

public static class SetPropertyUtility
{
    /// <summary>
    /// Assigns newValue and returns true only when it differs from currentValue.
    /// </summary>
    public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
    {
        if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
        {
            return false;
        }

        currentValue = newValue;
        return true;
    }
}
