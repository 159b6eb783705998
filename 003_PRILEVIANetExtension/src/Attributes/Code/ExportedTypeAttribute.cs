namespace PRILEVIA.NetExtension.Attributes.Code;

/// <summary>
/// Marks a public type that a module means to expose.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class ExportedTypeAttribute : Attribute
{
}
