/*
 * Defines the stored record of one minimum-retail-price violation, identified by shop, SKU and
 * time, and turns its key into a database lookup. An instance is built either empty for the
 * serializer or from parameters. GetKey and TransformKeyToExpression express the same three-field
 * identity, so the key and the query must change together.
 */
using System.Linq.Expressions;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;
using PRILEVIA.Services.DataManagement.DataCenter;

namespace PRILEVIA.Services.DataManagement.Objects;

public class MinRetailPriceViolationEntity : IdentifiedEntity,
    IMinRetailPriceViolationEntity
{
    [UsedBySerializer]
    public MinRetailPriceViolationEntity()
    {
        // Both constructors start from the new-entity state set here, because the parameterized
        // one chains to this one.
        this.AsNew();
        ShopId = null;
    }

    public MinRetailPriceViolationEntity(IMinRetailPriceViolationParameters parameters)
        : this()
    {
        ShopId = parameters.ShopId;
        Sku = parameters.Sku;
        DateTime = parameters.DateTime;
    }
    
    [EntityField]
    public string ShopId { get; set; }
    [EntityField]
    public long Sku { get; set; }
    [EntityField]
    public DateTime DateTime { get; set; }

    /// <summary>
    /// The key carries the same three fields that the lookup expression compares, so an entity's
    /// own key finds it again.
    /// </summary>
    public MinRetailPriceViolationKey GetKey()
    {
        return new MinRetailPriceViolationKey(ShopId, Sku, DateTime);
    }
    
    /// <summary>
    /// The lookup expression compares shop, SKU and DateTime, so it matches the one violation the
    /// key names.
    /// </summary>
    public static DatabaseExpression<Func<MinRetailPriceViolationEntity, bool>> TransformKeyToExpression(MinRetailPriceViolationKey key)
    {
        // The same predicate is given twice; keep both copies identical when the key fields
        // change, or the two forms will match different rows.
        return new DatabaseExpression<Func<MinRetailPriceViolationEntity, bool>>(x => x.ShopId == key.ShopId && x.Sku == key.Sku && x.DateTime == key.DateTime,
            x => x.ShopId == key.ShopId && x.Sku == key.Sku && x.DateTime == key.DateTime);
    }
}
