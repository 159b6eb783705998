/*
 * Value-equal key of a rate, taken from ShopId and Sku.
 */
namespace PRILEVIA.Define.Domain.Entities;

public sealed record RateKey(string ShopId, long Sku) : IEntityKey
{
    public RateKey(IRateParameters parameters)
        : this(parameters.ShopId, parameters.Sku)
    {
    }
}
