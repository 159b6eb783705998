using PRILEVIA.Define.Services.Services.Resolver;

namespace PRILEVIA.Define.Services.Services;

/// <summary>
/// Registers one scoped service.
/// </summary>
public interface IScopedTypeRegistrarHelper<out T> where T : IScopedResolvableObject
{
    void Register(ITypeRegistrar typeRegistrar);
}

/// <summary>
/// Registers one singleton service.
/// </summary>
public interface ISingletonTypeRegistrarHelper<out T> where T : ISingletonResolvableObject
{
    void Register(ITypeRegistrar typeRegistrar);
}
