/*
 * A stored product, keyed by ShopId and OfferId rather than by Sku.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IProductEntity : IIdentifiedEntity, IProductParameters, IKeyedEntity<ProductKey>
{
}
