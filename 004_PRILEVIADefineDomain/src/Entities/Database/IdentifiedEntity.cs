namespace PRILEVIA.Define.Domain.Entities.Database;

/// <summary>
/// Base of every stored entity.
/// </summary>
public abstract class IdentifiedEntity : IIdentifiedEntity
{
    public EntityId Id { get; set; }
}
