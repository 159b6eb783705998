/*
 * Web and shop prices and stock for one Sku; ShopId and Sku form its key, and three of the fields
 * may be null.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IWebPriceParameters
{
    string ShopId { get; }
    long Sku { get; }
    double WebMarketingPrice { get; }
    double? WebOzonCardPrice { get; }
    bool WebOutOfStock { get; }
    string OfferId { get; }
    double Price { get; }
    double MarketingSellerPrice { get; }
    double MarketingPrice { get; }
    bool OutOfStock { get; }
    int? WebRateCount { get; }
    double? LessPrice { get; }
}
