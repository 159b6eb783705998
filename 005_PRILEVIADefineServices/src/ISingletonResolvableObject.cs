namespace PRILEVIA.Define.Services;

/// <summary>
/// Resolved once per container.
/// </summary>
public interface ISingletonResolvableObject : IResolvableObject
{
}
