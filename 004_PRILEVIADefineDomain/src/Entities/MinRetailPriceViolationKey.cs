/*
 * Value-equal record key: two keys match only when ShopId, Sku and DateTime all match.
 */
namespace PRILEVIA.Define.Domain.Entities;

public sealed record MinRetailPriceViolationKey(string ShopId, long Sku, DateTime DateTime) : IEntityKey;
