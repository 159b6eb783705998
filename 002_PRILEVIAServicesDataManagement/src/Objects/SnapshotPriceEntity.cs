/*
 * Records the prices of one offer inside a SnapshotEntity. The constructor links the row to its
 * parent through both SnapshotId and the Snapshot reference, then copies eight price-related
 * fields from an ISnapshotPriceParameters source. There is no Assign method, so the values stay as
 * built unless a caller writes the properties directly.
 */
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;

namespace PRILEVIA.Services.DataManagement.Objects
{
    public class SnapshotPriceEntity : IdentifiedEntity, ISnapshotPriceEntity
    {
        [UsedBySerializer]
        public SnapshotPriceEntity()
        {
            this.AsNew();
            OfferId = null;
        }

        /// <summary>
        /// Does not add this row to snapshot.SnapshotPrices; the parent collection and this link
        /// are set separately.
        /// </summary>
        public SnapshotPriceEntity(
            ISnapshotPriceParameters parameters,
            SnapshotEntity snapshot)
            : this()
        {
            // Takes the system clock's local time directly because no IEnvironment is passed in.
            // Unlike the other entities' stamps, this one does not follow the environment clock.
            RecordUpdateDateTime = DateTime.Now;
            SnapshotId = snapshot.Id;
            Snapshot = snapshot;

            OfferId = parameters.OfferId;
            Price = parameters.Price;
            OldPrice = parameters.OldPrice;
            MarketingPrice = parameters.MarketingPrice;
            MarketingSellerPrice = parameters.MarketingSellerPrice;
            MinPrice = parameters.MinPrice;
            PremiumPrice = parameters.PremiumPrice;
            OperatorCommission = parameters.OperatorCommission;
        }

        [EntityField]
        public EntityId SnapshotId 
        {
            get; set;
        }

        [EntityField]
        public string? OfferId
        {
            get; set;
        }

        [EntityField]
        public double? Price
        {
            get; set;
        }

        [EntityField]
        public double? OldPrice
        {
            get;set;
        }

        [EntityField]
        public double? MarketingPrice 
        { 
            get;set;
        }

        [EntityField]
        public double? MarketingSellerPrice 
        { 
            get; set;
        }

        [EntityField]
        public double? MinPrice 
        { 
            get; set;
        }

        [EntityField]
        public double? PremiumPrice 
        { 
            get; set;
        }

        [EntityField]
        public double? OperatorCommission
        {
            get; set;
        }


        /// <summary>
        /// Reference to the parent object. Unlike SnapshotId, it carries no EntityField attribute.
        /// </summary>
        public SnapshotEntity Snapshot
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
