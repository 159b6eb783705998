using PRILEVIA.Define.Services.Services.Resolver;

namespace PRILEVIA.Define.Services.Services;

/// <summary>
/// Registers one scoped service.
/// </summary>
public interface IScopedTypeRegistrarHelper<out T> where T : IScopedResolvableObject
{
    void Register(ITypeRegistrar typeRegistrar);
}
