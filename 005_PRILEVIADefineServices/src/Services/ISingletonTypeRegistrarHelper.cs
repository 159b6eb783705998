using PRILEVIA.Define.Services.Services.Resolver;

namespace PRILEVIA.Define.Services.Services;

/// <summary>
/// Registers one singleton service.
/// </summary>
public interface ISingletonTypeRegistrarHelper<out T> where T : ISingletonResolvableObject
{
    void Register(ITypeRegistrar typeRegistrar);
}
