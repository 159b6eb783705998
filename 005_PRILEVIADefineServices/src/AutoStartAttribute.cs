namespace PRILEVIA.Define.Services;

/// <summary>
/// On a singleton's interface: the container resolves it as soon as it is built.
/// </summary>
[AttributeUsage(AttributeTargets.Interface)]
public sealed class AutoStartAttribute : Attribute
{
}
