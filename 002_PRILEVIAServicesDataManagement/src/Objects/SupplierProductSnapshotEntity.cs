/*
 * Captures a supplier product's name, model and three prices at one moment. Each snapshot is tied
 * to its parent SupplierProductEntity through both SupplierProductId and the SupplierProduct
 * reference. The values come from the parameters object, not from the parent. There is no Assign,
 * so they stay as built unless set directly.
 */
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Serialization;

namespace PRILEVIA.Services.DataManagement.Objects
{
    public class SupplierProductSnapshotEntity : IdentifiedEntity, ISupplierProductSnapshotEntity
    {
        [UsedBySerializer]
        public SupplierProductSnapshotEntity()
        {
            this.AsNew();
        }

        /// <summary>
        /// Does not add itself to entity.Snapshots; the parent collection is updated separately.
        /// RecordUpdateDateTime is stamped last, from the environment clock.
        /// </summary>
        public SupplierProductSnapshotEntity(
            ISupplierProductSnapshotParameters parameters,
            SupplierProductEntity entity,
            IEnvironment environment
            ) : this()
        {
            SupplierProductId = entity.Id;
            SupplierProduct = entity;

            //Assign
            Name = parameters.Name;
            Model = parameters.Model;
            MinRetailPrice = parameters.MinRetailPrice;
            PurchasePrice = parameters.PurchasePrice;
            RecommendedRetailPrice = parameters.RecommendedRetailPrice;

            RecordUpdateDateTime = environment.GetNow();
        }

        [EntityField]
        public EntityId SupplierProductId
        {
            get; set;
        }

        [EntityField]
        public string Name
        {
            get; set;
        }

        /// <summary>
        /// Nullable here, while SupplierProductEntity.Model is not.
        /// </summary>
        [EntityField]
        public string? Model
        {
            get; set;
        }

        [EntityField]
        public double? PurchasePrice
        {
            get; set;
        }

        [EntityField]
        public double? RecommendedRetailPrice
        {
            get; set;
        }

        [EntityField]
        public double? MinRetailPrice
        {
            get; set;
        }

        [EntityField]
        public DateTime RecordUpdateDateTime
        {
            get; set;
        }

        /// <summary>
        /// Reference to the parent object; unlike SupplierProductId, it carries no EntityField
        /// attribute.
        /// </summary>
        public SupplierProductEntity SupplierProduct
        {
            get; set;
        }
    }
}
