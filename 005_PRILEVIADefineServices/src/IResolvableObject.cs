namespace PRILEVIA.Define.Services;

/// <summary>
/// Marks a type that the container resolves.
/// </summary>
public interface IResolvableObject
{
}
