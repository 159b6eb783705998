namespace PRILEVIA.NetExtension.Serialization;

/// <summary>
/// Marks a member that only a serializer or materializer calls.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Method)]
public sealed class UsedBySerializerAttribute : Attribute
{
}
