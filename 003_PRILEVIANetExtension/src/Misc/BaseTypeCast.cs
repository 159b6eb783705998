using System.Collections;

namespace PRILEVIA.NetExtension.Misc;

/// <summary>
/// Casts objects to a base type or interface; a wrong type throws InvalidCastException.
/// </summary>
public static class BaseTypeCast<T>
{
    public static T Do(object value)
    {
        return (T)value;
    }

    public static IEnumerable<T> Enumerate(IEnumerable values)
    {
        return values.Cast<T>();
    }
}
