/*
 * Keeps the current price row for one shop and SKU: base price, optional marketing and seller
 * prices, commission, offer id and update time. Construction fixes shop and SKU and then uses
 * Assign, the same routine that refreshes an existing row, so every write restamps
 * RecordUpdateDateTime from the environment. Both the key and the lookup expression use only shop
 * and SKU.
 */
using System.Linq.Expressions;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;
using PRILEVIA.Services.DataManagement.DataCenter;

namespace PRILEVIA.Services.DataManagement.Objects;

public class ProductPriceEntity : IdentifiedEntity,
    IProductPriceEntity
{
    [UsedBySerializer]
    public ProductPriceEntity()
    {
        this.AsNew();
        OfferId = null;
        ShopId = null;
    }

    public ProductPriceEntity(IProductPriceParameters parameters, IEnvironment environment)
        : this()
    {
        ShopId = parameters.ShopId;
        Sku = parameters.Sku;
        // Offer id is set in Assign rather than here, so it can change on an existing row while
        // shop and SKU cannot.
        Assign(parameters, environment);
    }

    public void Assign(IProductPriceParameters parameters, IEnvironment environment)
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

    public ProductPriceKey GetKey()
    {
        // The key is built from the entity; TransformKeyToExpression reads only ShopId and Sku
        // back from it.
        return new ProductPriceKey(this);
    }
    
    public static DatabaseExpression<Func<ProductPriceEntity, bool>> TransformKeyToExpression(ProductPriceKey key)
    {
        // Matching on shop and SKU alone means a row with a different offer id but the same shop
        // and SKU still matches.
        return new DatabaseExpression<Func<ProductPriceEntity, bool>>(x => x.ShopId == key.ShopId && x.Sku == key.Sku,
            x => x.ShopId == key.ShopId && x.Sku == key.Sku);
    }
}
