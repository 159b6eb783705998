/*
 * Record handing one priced SKU of a shop's offer, with its optional marketing prices and operator
 * commission, to a write session.
 */
using PRILEVIA.Define.Domain.Entities;

namespace PRILEVIA.Example;

public sealed record ProductPriceParameters(string ShopId, long Sku, string OfferId, double Price, double? MarketingSellerPrice, double? MarketingPrice,
    double? OperatorCommission) : IProductPriceParameters;
