/*
 * A stored copy of a supplier product, created with a given snapshot time.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface ISupplierProductSnapshotEntity : IIdentifiedEntity, ISupplierProductSnapshotParameters
{
}
