/*
 * A stored web price, one per ShopId and Sku key.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IWebPriceEntity : IIdentifiedEntity, IWebPriceParameters, IKeyedEntity<WebPriceKey>
{
}
