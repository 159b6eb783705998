/*
 * Read-only Id of a stored entity; IdentifiedEntity implements it with a setter.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IIdentifiedEntity
{
    EntityId Id { get; }
}
