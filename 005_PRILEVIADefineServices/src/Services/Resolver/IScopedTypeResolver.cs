namespace PRILEVIA.Define.Services.Services.Resolver;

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
