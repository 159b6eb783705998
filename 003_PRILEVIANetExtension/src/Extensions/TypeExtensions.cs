namespace PRILEVIA.NetExtension.Extensions;

public static class TypeExtensions
{
    /// <summary>
    /// True when a value of this type can be assigned to T: the type itself, a derived class or an
    /// implementation of the interface T.
    /// </summary>
    public static bool IsTypeOrDerivedType<T>(this Type type)
    {
        return type.IsTypeOrDerivedType(typeof(T));
    }

    public static bool IsTypeOrDerivedType(this Type type, Type baseType)
    {
        return baseType.IsAssignableFrom(type);
    }

    /// <summary>
    /// The underlying type of a Nullable&lt;T&gt;; any other type is returned as it is.
    /// </summary>
    public static Type SkipNullable(this Type type)
    {
        return Nullable.GetUnderlyingType(type) ?? type;
    }
}
