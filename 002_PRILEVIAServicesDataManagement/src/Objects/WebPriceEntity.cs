/*
 * Keeps the latest web-side and offer-side prices, stock flags and rate count for one shop and
 * SKU. The constructor fixes ShopId and Sku and then calls Assign, which copies every other field
 * and stamps RecordUpdateDateTime from the environment clock. OfferId is not part of the key and
 * is rewritten on each Assign, so it can change between updates. GetKey and
 * TransformKeyToExpression pair up, so the key read from an entity becomes a filter on ShopId and
 * Sku.
 */
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;
using PRILEVIA.Services.DataManagement.DataCenter;
using System.Linq.Expressions;

namespace PRILEVIA.Services.DataManagement.Objects
{
    public class WebPriceEntity : IdentifiedEntity, IWebPriceEntity
    {
        [UsedBySerializer]
        public WebPriceEntity()
        {
            this.AsNew();
            OfferId = null;
            ShopId = null;
        }

        /// <summary>
        /// Sets the identifying pair first; Assign then fills everything else and takes the
        /// timestamp last.
        /// </summary>
        public WebPriceEntity(
            IWebPriceParameters parameters,
            IEnvironment environment)
            : this()
        {
            ShopId = parameters.ShopId;
            Sku = parameters.Sku;

            Assign(parameters, environment);
        }

        /// <summary>
        /// Copies the five web-side fields, then the five offer-side fields, then the timestamp.
        /// ShopId and Sku are neither copied nor compared, so parameters for another pair would
        /// overwrite this record's values.
        /// </summary>
        public void Assign(
           IWebPriceParameters parameters,
           IEnvironment environment)
        {
            WebMarketingPrice = parameters.WebMarketingPrice;
            WebOzonCardPrice = parameters.WebOzonCardPrice;
            WebOutOfStock = parameters.WebOutOfStock;
            WebRateCount = parameters.WebRateCount;
            LessPrice = parameters.LessPrice;

            OfferId = parameters.OfferId;
            Price = parameters.Price;
            MarketingSellerPrice = parameters.MarketingSellerPrice;
            MarketingPrice = parameters.MarketingPrice;
            OutOfStock = parameters.OutOfStock;

            RecordUpdateDateTime = environment.GetNow();
        }

        [EntityField]
        public string ShopId
        {
            get; set;
        }

        [EntityField]
        public long Sku
        {
            get; set;
        }

        [EntityField]
        public double WebMarketingPrice 
        { 
            get; set;
        }

        [EntityField]
        public double? WebOzonCardPrice 
        { 
            get; set;
        }

        [EntityField]
        public bool WebOutOfStock 
        { 
            get; set; 
        }

        [EntityField]
        public string OfferId 
        { 
            get; set; 
        }

        [EntityField]
        public double Price
        {
            get; set;
        }

        [EntityField]
        public double MarketingSellerPrice 
        { 
            get; set;
        }

        [EntityField]
        public double MarketingPrice 
        { 
            get; set;
        }

        [EntityField]
        public bool OutOfStock 
        { 
            get; set; 
        }

        [EntityField]
        public int? WebRateCount
        { 
            get; set;
        }

        [EntityField]
        public double? LessPrice 
        { 
            get; set;
        }

        [EntityField]
        public DateTime RecordUpdateDateTime
        {
            get; set;
        }

        /// <summary>
        /// Builds the key from the entity itself, viewed as IWebPriceParameters.
        /// </summary>
        public WebPriceKey GetKey()
        {
            return new WebPriceKey((IWebPriceParameters)this);
        }

        /// <summary>
        /// Both lambdas hold the same test and must be kept in step. For a key with ShopId "S" and
        /// Sku 7, only a row with both values equal passes, whatever its OfferId.
        /// </summary>
        public static DatabaseExpression<Func<WebPriceEntity, bool>> TransformKeyToExpression(WebPriceKey key)
        {
            return new DatabaseExpression<Func<WebPriceEntity, bool>>(
                x => x.ShopId == key.ShopId &&
                     x.Sku == key.Sku,
                x => x.ShopId == key.ShopId && 
                     x.Sku == key.Sku
            );
        }
    }
}
