namespace PRILEVIA.NetExtension.Serialization;

/// <summary>
/// Marks a member that only a serializer or materializer calls.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor)]
public sealed class UsedBySerializerAttribute : Attribute
{
}
