/*
 * Stores one review's rate and date for a shop and SKU pair. The constructor sets ShopId and Sku,
 * then calls Assign, which copies Rate and DateTime from an IReviewParameters source and stamps
 * RecordUpdateDateTime from the environment clock.
 */
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;

namespace PRILEVIA.Services.DataManagement.Objects
{
    public class ReviewEntity : IdentifiedEntity, IReviewEntity
    {
        [UsedBySerializer]
        public ReviewEntity()
        {
            this.AsNew();
            ShopId = null;
        }

        public ReviewEntity(
            IReviewParameters parameters,
            IEnvironment environment)
            : this()
        {
            ShopId = parameters.ShopId;
            Sku = parameters.Sku;

            Assign(parameters, environment);
        }

        /// <summary>
        /// Only Rate, DateTime and the update stamp change here; ShopId and Sku stay as the
        /// constructor set them.
        /// </summary>
        public void Assign(
           IReviewParameters parameters,
           IEnvironment environment)
        {
            Rate = parameters.Rate;
            DateTime = parameters.DateTime;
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
        public int Rate 
        { 
            get; set;
        }

        /// <summary>
        /// Copied from parameters.DateTime. RecordUpdateDateTime instead comes from the environment
        /// clock on each Assign.
        /// </summary>
        [EntityField]
        public DateTime DateTime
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
