/*
 * One review's Rate for a Sku in a shop, with its time.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IReviewParameters
{
    string ShopId { get; }
    long Sku { get; }
    int Rate { get; }
    DateTime DateTime { get; }
}
