/*
 * Key of a product price: ShopId and Sku, built directly or from parameters.
 */
namespace PRILEVIA.Define.Domain.Entities;

public sealed record ProductPriceKey(string ShopId, long Sku) : IEntityKey
{
    public ProductPriceKey(IProductPriceParameters parameters)
        : this(parameters.ShopId, parameters.Sku)
    {
    }
}
