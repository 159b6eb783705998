/*
 * Stores one product of a shop, keyed by shop and offer id, with its tags, optional minimum
 * marketing price and last update time. The constructor sets the key and then calls Assign. Assign
 * rejects parameters for any other key, copies the values and stamps the time from the
 * environment.
 */
using System.Linq.Expressions;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;
using PRILEVIA.Services.DataManagement.DataCenter;

namespace PRILEVIA.Services.DataManagement.Objects;

public class ProductEntity : IdentifiedEntity, IProductEntity
{
    [UsedBySerializer]
    public ProductEntity()
    {
        this.AsNew();
    }

    public ProductEntity(IProductParameters parameters, IEnvironment environment)
        : this()
    {
        ShopId = parameters.ShopId;
        OfferId = parameters.OfferId;
        // ShopId and OfferId must be set before this call, because Assign compares them with the
        // parameters.
        Assign(parameters, environment);
    }

    public void Assign(IProductParameters parameters, IEnvironment environment)
    {
        // A difference in either key field throws; for example, parameters for offer B given to
        // the entity for offer A fail before any value is changed.
        if (parameters.ShopId != ShopId || OfferId != parameters.OfferId)
            throw new ArgumentException();

        MinMarketingPrice = parameters.MinMarketingPrice;
        Tags = parameters.Tags;
        RecordUpdateDateTime = environment.GetNow();
    }
    
    [EntityField]
    public string ShopId { get; set; }
    [EntityField]
    public string OfferId { get; set; }
    [EntityField]
    public ProductTags Tags { get; set; }
    [EntityField]
    public double? MinMarketingPrice { get; set; }
    [EntityField]
    public DateTime RecordUpdateDateTime { get; set; }
    
    public ProductKey GetKey()
    {
        // The key holds the same two fields that TransformKeyToExpression compares.
        return new ProductKey(ShopId, OfferId);
    }
    
    public static DatabaseExpression<Func<ProductEntity, bool>> TransformKeyToExpression(ProductKey key)
    {
        return new DatabaseExpression<Func<ProductEntity, bool>>(x => x.ShopId == key.ShopId && x.OfferId == key.OfferId,
            x => x.ShopId == key.ShopId && x.OfferId == key.OfferId);
    }
}
