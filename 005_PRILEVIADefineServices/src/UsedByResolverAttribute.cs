namespace PRILEVIA.Define.Services;

/// <summary>
/// Marks a constructor that the container calls.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor)]
public sealed class UsedByResolverAttribute : Attribute
{
}
