/*
 * Groups SnapshotPriceEntity records under one shop and creator. The constructor stamps
 * RecordUpdateDateTime from the environment clock and leaves SnapshotPrices empty.
 */
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;

namespace PRILEVIA.Services.DataManagement.Objects
{
    public class SnapshotEntity : IdentifiedEntity, ISnapshotEntity
    {
        /// <summary>
        /// Starts as an empty HashSet. Init stops the collection from being replaced after
        /// initialization, but items can still be added or removed.
        /// </summary>
        [EntityField]
        public ICollection<SnapshotPriceEntity> SnapshotPrices
        {
            get; init;
        } = new HashSet<SnapshotPriceEntity>();

        [UsedBySerializer]
        public SnapshotEntity()
        {
            this.AsNew();
        }

        /// <summary>
        /// Adds no prices. Each SnapshotPriceEntity links back to its parent through its own
        /// constructor.
        /// </summary>
        public SnapshotEntity(
            ISnapshotParameters parameters,
            IEnvironment environment)
            : this()
        {
            RecordUpdateDateTime = environment.GetNow();
            Creator = parameters.Creator;
            ShopId = parameters.ShopId;
        }

        [EntityField]
        public DateTime RecordUpdateDateTime
        {
            get; set;
        }

        [EntityField]
        public string ShopId
        {
            get; set;
        }

        [EntityField]
        public string? Creator
        {
            get; set;
        }
    }
}
