/*
 * Stores the rating summary for one shop and SKU pair. The constructor fixes ShopId and Sku, then
 * calls Assign, which copies the four rating figures from an IRateParameters source and stamps
 * RecordUpdateDateTime from the injected environment clock. Later updates go through Assign alone,
 * so the identifying pair does not change after construction. GetKey and TransformKeyToExpression
 * work as a pair: the key read from an entity becomes a filter that matches stored rows on ShopId
 * and Sku.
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
    public class RateEntity : IdentifiedEntity, IRateEntity
    {
        [UsedBySerializer]
        public RateEntity()
        {
            this.AsNew();
            ShopId = null;
        }

        /// <summary>
        /// Sets the identifying pair before calling Assign, so every field is filled by the time
        /// the update stamp is taken.
        /// </summary>
        public RateEntity(
            IRateParameters parameters,
            IEnvironment environment)
            : this()
        {
            ShopId = parameters.ShopId;
            Sku = parameters.Sku;

            Assign(parameters, environment);
        }

        /// <summary>
        /// ShopId and Sku are neither copied nor compared here, so the caller must pass parameters
        /// for the same pair or this record's figures are overwritten with another pair's.
        /// </summary>
        public void Assign(
           IRateParameters parameters,
           IEnvironment environment)
        {
            AverageRate = parameters.AverageRate;
            RateCount = parameters.RateCount;
            GroupAverageRate = parameters.GroupAverageRate;
            GroupRateCount = parameters.GroupRateCount;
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
        public double? AverageRate 
        { 
            get; 
            set; 
        }

        [EntityField]
        public int RateCount
        {
            get; set;
        }

        [EntityField]
        public double? GroupAverageRate 
        {
            get; set;
        }

        [EntityField]
        public int GroupRateCount
        {
            get; set;
        }

        [EntityField]
        public DateTime RecordUpdateDateTime
        {
            get; set;
        }

        /// <summary>
        /// Builds the key from the entity itself, viewed as IRateParameters.
        /// </summary>
        public RateKey GetKey()
        {
            return new RateKey((IRateParameters)this);
        }

        /// <summary>
        /// Both lambda arguments hold the same test, so a change to the key must be made in both.
        /// For a key with Sku 42, a row passes only when its Sku is 42 and its ShopId also equals
        /// the key's.
        /// </summary>
        public static DatabaseExpression<Func<RateEntity, bool>> TransformKeyToExpression(RateKey key)
        {
            return new DatabaseExpression<Func<RateEntity, bool>>(
                x => x.ShopId == key.ShopId &&
                     x.Sku == key.Sku,
                x => x.ShopId == key.ShopId &&
                     x.Sku == key.Sku
            );
        }
    }
}
