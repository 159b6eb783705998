/*
 * ShopId, Sku and DateTime together make up MinRetailPriceViolationKey.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IMinRetailPriceViolationParameters
{
    string ShopId { get; }
    long Sku { get; }
    DateTime DateTime { get; }
}
