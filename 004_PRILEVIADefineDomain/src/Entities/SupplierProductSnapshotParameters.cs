namespace PRILEVIA.Define.Domain.Entities;

/// <summary>
/// A supplier product's current name, model and prices, as its snapshot records them.
/// </summary>
public sealed class SupplierProductSnapshotParameters : ISupplierProductSnapshotParameters
{
    public SupplierProductSnapshotParameters(ISupplierProductParameters supplierProduct)
    {
        Name = supplierProduct.Name;
        Model = supplierProduct.Model;
        PurchasePrice = supplierProduct.PurchasePrice;
        RecommendedRetailPrice = supplierProduct.RecommendedRetailPrice;
        MinRetailPrice = supplierProduct.MinRetailPrice;
    }

    public string Name { get; }
    public string? Model { get; }
    public double? PurchasePrice { get; }
    public double? RecommendedRetailPrice { get; }
    public double? MinRetailPrice { get; }
}
