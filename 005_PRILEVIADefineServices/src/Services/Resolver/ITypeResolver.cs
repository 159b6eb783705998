namespace PRILEVIA.Define.Services.Services.Resolver;

public interface ITypeResolver
{
    /// <summary>
    /// Resolves a registered type; throws TypeResolverFailedToResolveTypeException when it cannot.
    /// </summary>
    object Resolve(Type type);

    T[] ResolveAll<T>() where T : IMultipleResolveRegistrationSupport;

    IEnumerable<Type> GetAllRegisteredTypes();
}

/// <summary>
/// The container's own resolver; it opens resolution scopes.
/// </summary>
public interface IRootTypeResolver : ITypeResolver
{
    ITypeResolverScopes CreateScopes();
}

/// <summary>
/// Resolver of one scope.
/// </summary>
public interface IScopedTypeResolver : ITypeResolver
{
    int Level { get; }

    /// <summary>
    /// True when the object was created in this scope.
    /// </summary>
    bool Contains(IScopedResolvableObject o);
}

/// <summary>
/// An open resolution scope; disposing it ends the scope and disposes what it created.
/// </summary>
public interface ITypeResolverScopes : IDisposable
{
    IScopedTypeResolver TypeResolver { get; }
}

public static class TypeResolverExtensions
{
    public static T Resolve<T>(this ITypeResolver typeResolver)
    {
        return (T)typeResolver.Resolve(typeof(T));
    }
}

public sealed class TypeResolverFailedToResolveTypeException : Exception
{
    public TypeResolverFailedToResolveTypeException(Type type, string message)
        : base(string.Format("{0}: {1}", type, message))
    {
    }
}
