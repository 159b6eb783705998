namespace PRILEVIA.Define.Domain.Entities;

public interface IIdentifiedEntity
{
    EntityId Id { get; }
}

/// <summary>
/// Marks the key types of keyed entities; keys compare by value.
/// </summary>
public interface IEntityKey
{
}

public interface IKeyedEntity<TKey>
{
    TKey GetKey();
}
