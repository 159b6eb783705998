namespace PRILEVIA.Define.Domain.Entities;

/// <summary>
/// Marks the key types of keyed entities; keys compare by value.
/// </summary>
public interface IEntityKey
{
}
