namespace PRILEVIA.NetExtension.Extensions;

public static class ObjectExtensions
{
    /// <summary>
    /// Returns the value, or throws when it is null.
    /// </summary>
    public static T GetValueOrThrow<T>(this T? value) where T : class
    {
        return value ?? throw new InvalidOperationException(string.Format("Value of type {0} is null", typeof(T)));
    }

    public static bool IsNull(this object? value)
    {
        return value == null;
    }

    /// <summary>
    /// Throws when the value is null; a state that must have been set before is missing.
    /// </summary>
    public static void AssertNoNull(this object? value)
    {
        if (value == null)
            throw new InvalidOperationException("Value is not expected to be null");
    }
}
