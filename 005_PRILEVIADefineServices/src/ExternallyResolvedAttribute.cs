namespace PRILEVIA.Define.Services;

/// <summary>
/// Marks a constructor parameter whose service is registered outside this product.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class ExternallyResolvedAttribute : Attribute
{
}
