/*
 * A stored violation, found by its ShopId, Sku and DateTime key.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IMinRetailPriceViolationEntity : IIdentifiedEntity, IMinRetailPriceViolationParameters, IKeyedEntity<MinRetailPriceViolationKey>
{
}
