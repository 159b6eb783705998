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

public interface ISupplierProductSnapshotParameters
{
    string Name { get; }
    string? Model { get; }
    double? PurchasePrice { get; }
    double? RecommendedRetailPrice { get; }
    double? MinRetailPrice { get; }
}

public interface IProductParameters
{
    string ShopId { get; }
    string OfferId { get; }
    ProductTags Tags { get; }
    double? MinMarketingPrice { get; }
}

public interface ISnapshotParameters
{
    string ShopId { get; }
    string? Creator { get; }
}

public interface ISnapshotPriceParameters
{
    string? OfferId { get; }
    double? Price { get; }
    double? OldPrice { get; }
    double? MarketingPrice { get; }
    double? MarketingSellerPrice { get; }
    double? MinPrice { get; }
    double? PremiumPrice { get; }
    double? OperatorCommission { get; }
}

public interface IWebPriceParameters
{
    string ShopId { get; }
    long Sku { get; }
    double WebMarketingPrice { get; }
    double? WebOzonCardPrice { get; }
    bool WebOutOfStock { get; }
    string OfferId { get; }
    double Price { get; }
    double MarketingSellerPrice { get; }
    double MarketingPrice { get; }
    bool OutOfStock { get; }
    int? WebRateCount { get; }
    double? LessPrice { get; }
}

/// <summary>
/// A web price snapshot records the same fields as the web price it copies.
/// </summary>
public interface IWebPriceSnapshotParameters : IWebPriceParameters
{
}

public interface IProductPriceParameters
{
    string ShopId { get; }
    long Sku { get; }
    string OfferId { get; }
    double Price { get; }
    double? MarketingSellerPrice { get; }
    double? MarketingPrice { get; }
    double? OperatorCommission { get; }
}

/// <summary>
/// A product price snapshot records the same fields as the product price it copies.
/// </summary>
public interface IProductPriceSnapshotParameters : IProductPriceParameters
{
}

public interface IReviewParameters
{
    string ShopId { get; }
    long Sku { get; }
    int Rate { get; }
    DateTime DateTime { get; }
}

public interface IRateParameters
{
    string ShopId { get; }
    long Sku { get; }
    double? AverageRate { get; }
    int RateCount { get; }
    double? GroupAverageRate { get; }
    int GroupRateCount { get; }
}

public interface IOrderedProductParameters
{
    string ShopId { get; }
    long Sku { get; }
    long OrderId { get; }
    string OfferId { get; }
    double Price { get; }
    double MarketingPrice { get; }
    double OperatorCommission { get; }
    double? WebMarketingPrice { get; }
    double? WebOzonCardPrice { get; }
}

public interface IMinRetailPriceViolationParameters
{
    string ShopId { get; }
    long Sku { get; }
    DateTime DateTime { get; }
}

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
