/*
 * Key of a web price, built from ShopId and Sku and compared by value.
 */
namespace PRILEVIA.Define.Domain.Entities;

public sealed record WebPriceKey(string ShopId, long Sku) : IEntityKey
{
    public WebPriceKey(IWebPriceParameters parameters)
        : this(parameters.ShopId, parameters.Sku)
    {
    }
}
