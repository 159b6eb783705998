/*
 * One stored price row, created for a given snapshot by CreateSnapshotPrice.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface ISnapshotPriceEntity : IIdentifiedEntity, ISnapshotPriceParameters
{
}
