/*
 * A product's prices in one shop; only Price is required, and the marketing prices and commission
 * may be null.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IProductPriceParameters
{
    string ShopId { get; }
    long Sku { get; }
    string OfferId { get; }
    double Price { get; }
    double? MarketingSellerPrice { get; }
    double? MarketingPrice { get; }
    double? OperatorCommission { get; }
}
