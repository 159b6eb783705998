/*
 * Key made of Supplier and OfferId; since OfferId may be null, two products of one supplier that
 * both lack an OfferId share the same key.
 */
using PRILEVIA.Define.Domain.Entities.Database;

namespace PRILEVIA.Define.Domain.Entities;

public sealed record SupplierProductKey(Supplier Supplier, string? OfferId) : IEntityKey
{
    public SupplierProductKey(ISupplierProductParameters parameters)
        : this(parameters.Supplier, parameters.OfferId)
    {
    }
}
