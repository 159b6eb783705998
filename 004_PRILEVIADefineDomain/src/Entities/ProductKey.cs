/*
 * Value-equal key; strings compare ordinally, so offer ids that differ only in case are different
 * keys.
 */
namespace PRILEVIA.Define.Domain.Entities;

public sealed record ProductKey(string ShopId, string OfferId) : IEntityKey
{
    public ProductKey(IProductParameters parameters)
        : this(parameters.ShopId, parameters.OfferId)
    {
    }
}
