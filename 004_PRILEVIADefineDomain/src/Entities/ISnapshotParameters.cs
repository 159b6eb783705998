/*
 * A snapshot's shop and its Creator, which may be null.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface ISnapshotParameters
{
    string ShopId { get; }
    string? Creator { get; }
}
