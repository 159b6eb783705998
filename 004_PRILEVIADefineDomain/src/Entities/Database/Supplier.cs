namespace PRILEVIA.Define.Domain.Entities.Database;

/// <summary>
/// Who supplies a product; stored by name.
/// </summary>
public enum Supplier
{
    Default,
}

/// <summary>
/// Marks on a shop's product; stored as their int value.
/// </summary>
[Flags]
public enum ProductTags
{
    None = 0,
}
