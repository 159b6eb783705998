/*
 * Name, model and prices copied from a supplier product; here Model may be null.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface ISupplierProductSnapshotParameters
{
    string Name { get; }
    string? Model { get; }
    double? PurchasePrice { get; }
    double? RecommendedRetailPrice { get; }
    double? MinRetailPrice { get; }
}
