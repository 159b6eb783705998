namespace PRILEVIA.Define.Domain.Entities.Database;

/// <summary>
/// Marks on a shop's product; stored as their int value.
/// </summary>
[Flags]
public enum ProductTags
{
    None = 0,
}
