/*
 * A stored snapshot, which GetSnapshotPrices and CreateSnapshotPrice take to reach its prices.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface ISnapshotEntity : IIdentifiedEntity, ISnapshotParameters
{
}
