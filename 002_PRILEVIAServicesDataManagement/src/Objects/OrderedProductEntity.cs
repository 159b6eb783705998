/*
 * Holds the stored row for one product within an order, keyed by shop, SKU and order id, with
 * prices, commission and offer id that can be refreshed later. The constructor fixes the key
 * fields and then runs Assign. Assign copies the changeable values and stamps the update time from
 * the environment, so a new record and an updated one get their values the same way.
 */
using System.Linq.Expressions;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;
using PRILEVIA.Services.DataManagement.DataCenter;

namespace PRILEVIA.Services.DataManagement.Objects;

public class OrderedProductEntity : IdentifiedEntity, IOrderedProductEntity
{
    [UsedBySerializer]
    public OrderedProductEntity()
    {
        this.AsNew();
        OfferId = null;
        ShopId = null;
    }

    public OrderedProductEntity(IOrderedProductParameters parameters, IEnvironment environment)
        : this()
    {
        ShopId = parameters.ShopId;
        Sku = parameters.Sku;
        OrderId = parameters.OrderId;
        // Key fields are set only in this constructor; Assign leaves ShopId, Sku and OrderId as
        // they are.
        Assign(parameters, environment);
    }

    public void Assign(IOrderedProductParameters parameters, IEnvironment environment)
    {
        MarketingPrice = parameters.MarketingPrice;
        WebMarketingPrice = parameters.WebMarketingPrice;
        WebOzonCardPrice = parameters.WebOzonCardPrice;
        Price = parameters.Price;
        OperatorCommission = parameters.OperatorCommission;
        OfferId = parameters.OfferId;
        // The time comes from the environment rather than the system clock, and it changes on
        // every Assign even when no value differs.
        RecordUpdateDateTime = environment.GetNow();
    }
    
    [EntityField]
    public string ShopId { get; set; }
    [EntityField]
    public long Sku { get; set; }
    [EntityField]
    public long OrderId { get; set; }
    [EntityField]
    public string OfferId { get; set; }
    [EntityField]
    public double Price { get; set; }
    [EntityField]
    public double MarketingPrice { get; set; }
    [EntityField]
    public double OperatorCommission { get; set; }
    [EntityField]
    public double? WebMarketingPrice { get; set; }
    [EntityField]
    public double? WebOzonCardPrice { get; set; }
    [EntityField]
    public DateTime RecordUpdateDateTime { get; set; }

    public OrderedProductKey GetKey()
    {
        // The key is built from the whole entity; TransformKeyToExpression reads ShopId, Sku and
        // OrderId back from such a key.
        return new OrderedProductKey(this);
    }

    public static DatabaseExpression<Func<OrderedProductEntity, bool>> TransformKeyToExpression(OrderedProductKey key)
    {
        // Offer id and prices are not part of the match, so any row with the same shop, SKU and
        // order id is the one this key finds.
        return new DatabaseExpression<Func<OrderedProductEntity, bool>>(x => x.ShopId == key.ShopId && x.Sku == key.Sku && x.OrderId == key.OrderId,
            x => x.ShopId == key.ShopId && x.Sku == key.Sku && x.OrderId == key.OrderId);
    }
}
