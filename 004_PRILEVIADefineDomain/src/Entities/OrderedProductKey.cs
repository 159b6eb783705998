/*
 * Value-equal key of an ordered product; the second constructor builds it from any ordered
 * product's parameters.
 */
namespace PRILEVIA.Define.Domain.Entities;

public sealed record OrderedProductKey(string ShopId, long Sku, long OrderId) : IEntityKey
{
    public OrderedProductKey(IOrderedProductParameters parameters)
        : this(parameters.ShopId, parameters.Sku, parameters.OrderId)
    {
    }
}
