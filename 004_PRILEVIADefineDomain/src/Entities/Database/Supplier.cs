namespace PRILEVIA.Define.Domain.Entities.Database;

/// <summary>
/// Who supplies a product; stored by name.
/// </summary>
public enum Supplier
{
    Default,
}
