namespace PRILEVIA.NetExtension.Attributes.Code;

/// <summary>
/// Marks a property that holds an entity's stored data.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class EntityFieldAttribute : Attribute
{
}
