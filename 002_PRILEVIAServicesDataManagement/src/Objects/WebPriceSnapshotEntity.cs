/*
 * Holds a copy of the same web-side and offer-side price fields as WebPriceEntity for one shop and
 * SKU, built from IWebPriceSnapshotParameters. The constructor sets ShopId and Sku and then calls
 * Assign, which copies the remaining fields and stamps RecordUpdateDateTime from the environment
 * clock. There are no key methods, so nothing here limits it to one record per shop and SKU.
 */
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;

namespace PRILEVIA.Services.DataManagement.Objects
{
    public class WebPriceSnapshotEntity : IdentifiedEntity, IWebPriceSnapshotEntity
    {
        [UsedBySerializer]
        public WebPriceSnapshotEntity()
        {
            this.AsNew();
            OfferId = null;
            ShopId = null;
        }

        public WebPriceSnapshotEntity(
            IWebPriceSnapshotParameters parameters,
            IEnvironment environment)
            : this()
        {
            ShopId = parameters.ShopId;
            Sku = parameters.Sku;

            Assign(parameters, environment);
        }

        /// <summary>
        /// Copies the same ten fields as WebPriceEntity.Assign, in the same order, before taking
        /// the timestamp. ShopId and Sku keep the values set by the constructor.
        /// </summary>
        public void Assign(
           IWebPriceSnapshotParameters parameters,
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

        /// <summary>
        /// The prices and stock flags are non-nullable, so they always hold a value, zero included.
        /// WebRateCount, LessPrice and the nullable price field can hold null.
        /// </summary>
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
    }
}
