/*
 * Records one price snapshot for a shop and SKU, with the same price fields as ProductPriceEntity
 * and an update time taken from the environment. Unlike that entity, it has no key or lookup
 * expression, so this class gives no way to find a row by shop and SKU.
 */
using System.Linq.Expressions;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;
using PRILEVIA.Services.DataManagement.DataCenter;

namespace PRILEVIA.Services.DataManagement.Objects;

public class ProductPriceSnapshotEntity : IdentifiedEntity, IProductPriceSnapshotEntity
{
    [UsedBySerializer]
    public ProductPriceSnapshotEntity()
    {
        this.AsNew();
        OfferId = null;
        ShopId = null;
    }

    public ProductPriceSnapshotEntity(IProductPriceSnapshotParameters parameters, IEnvironment environment)
        : this()
    {
        ShopId = parameters.ShopId;
        Sku = parameters.Sku;
        // Assign copies the offer id and all prices and stamps RecordUpdateDateTime; shop and SKU
        // are set only here.
        Assign(parameters, environment);
    }

    public void Assign(IProductPriceSnapshotParameters parameters, IEnvironment environment)
    {
        OfferId = parameters.OfferId;
        Price = parameters.Price;
        MarketingSellerPrice = parameters.MarketingSellerPrice;
        MarketingPrice = parameters.MarketingPrice;
        OperatorCommission = parameters.OperatorCommission;
        RecordUpdateDateTime = environment.GetNow();
    }
    
    [EntityField]
    public string ShopId { get; set; }
    [EntityField]
    public long Sku { get; set; }
    [EntityField]
    public string OfferId { get; set; }
    [EntityField]
    public double Price { get; set; }
    [EntityField]
    public double? MarketingSellerPrice { get; set; }
    [EntityField]
    public double? MarketingPrice { get; set; }
    [EntityField]
    public double? OperatorCommission { get; set; }
    [EntityField]
    public DateTime RecordUpdateDateTime { get; set; }
}
