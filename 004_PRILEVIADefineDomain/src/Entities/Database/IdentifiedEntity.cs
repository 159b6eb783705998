namespace PRILEVIA.Define.Domain.Entities.Database;

/// <summary>
/// Base of every stored entity.
/// </summary>
public abstract class IdentifiedEntity : IIdentifiedEntity
{
    public EntityId Id { get; set; }
}

public static class IdentifiedEntityExtensions
{
    /// <summary>
    /// Gives the entity a new Id of its own, before it is ever saved.
    /// </summary>
    public static T AsNew<T>(this T entity) where T : IdentifiedEntity
    {
        entity.Id = EntityId.New();
        return entity;
    }
}
