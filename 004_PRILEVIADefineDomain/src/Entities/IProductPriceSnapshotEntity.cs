/*
 * A stored copy of a product price, with no key of its own.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IProductPriceSnapshotEntity : IIdentifiedEntity, IProductPriceSnapshotParameters
{
}
