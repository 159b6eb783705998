namespace PRILEVIA.Define.Domain.Entities.Database;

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
