using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;

namespace PRILEVIA.Example;

public sealed record ProductParameters(string ShopId, string OfferId, ProductTags Tags, double? MinMarketingPrice) : IProductParameters;

public sealed record ProductPriceParameters(string ShopId, long Sku, string OfferId, double Price, double? MarketingSellerPrice, double? MarketingPrice,
    double? OperatorCommission) : IProductPriceParameters;

public sealed record ReviewParameters(string ShopId, long Sku, int Rate, DateTime DateTime) : IReviewParameters;
