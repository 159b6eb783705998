/*
 * Values of one ordered product; ShopId, Sku and OrderId form its key, while the two web prices
 * may be null.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IOrderedProductParameters
{
    string ShopId { get; }
    long Sku { get; }
    long OrderId { get; }
    string OfferId { get; }
    double Price { get; }
    double MarketingPrice { get; }
    double OperatorCommission { get; }
    double? WebMarketingPrice { get; }
    double? WebOzonCardPrice { get; }
}
