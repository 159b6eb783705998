/*
 * Stored rate values, one row per ShopId and Sku key.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IRateEntity : IIdentifiedEntity, IRateParameters, IKeyedEntity<RateKey>
{
}
