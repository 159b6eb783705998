/*
 * A shop product's values; ShopId and OfferId form its key, and MinMarketingPrice may be null.
 */
using PRILEVIA.Define.Domain.Entities.Database;

namespace PRILEVIA.Define.Domain.Entities;

public interface IProductParameters
{
    string ShopId { get; }
    string OfferId { get; }
    ProductTags Tags { get; }
    double? MinMarketingPrice { get; }
}
