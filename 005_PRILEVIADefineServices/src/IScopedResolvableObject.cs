namespace PRILEVIA.Define.Services;

/// <summary>
/// Resolved once per resolution scope.
/// </summary>
public interface IScopedResolvableObject : IResolvableObject
{
}
