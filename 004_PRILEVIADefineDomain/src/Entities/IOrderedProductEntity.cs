/*
 * A stored ordered product, found by its ShopId, Sku and OrderId key.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IOrderedProductEntity : IIdentifiedEntity, IOrderedProductParameters, IKeyedEntity<OrderedProductKey>
{
}
