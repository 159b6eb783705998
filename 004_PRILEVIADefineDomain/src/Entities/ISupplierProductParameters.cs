/*
 * A supplier's product values; Supplier and OfferId form its key, and OfferId, unlike Name and
 * Model, may be null.
 */
using PRILEVIA.Define.Domain.Entities.Database;

namespace PRILEVIA.Define.Domain.Entities;

public interface ISupplierProductParameters
{
    Supplier Supplier { get; }
    string? OfferId { get; }
    string Name { get; }
    string Model { get; }
    double? PurchasePrice { get; }
    double? RecommendedRetailPrice { get; }
    double? MinRetailPrice { get; }
}
