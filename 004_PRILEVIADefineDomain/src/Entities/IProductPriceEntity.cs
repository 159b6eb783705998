/*
 * A stored product price, keyed by ShopId and Sku, not by OfferId.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IProductPriceEntity : IIdentifiedEntity, IProductPriceParameters, IKeyedEntity<ProductPriceKey>
{
}
