/*
 * Stores the current catalogue data for one offer from one supplier, identified by the Supplier
 * and OfferId pair. The constructor sets that pair along with the descriptive and price fields.
 * Assign later overwrites the same fields, but first requires the parameters to carry the same
 * pair. Snapshots holds SupplierProductSnapshotEntity records built from this entity. GetKey and
 * TransformKeyToExpression turn the pair into a key, and the key into a filter on Supplier and
 * OfferId.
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
    public class SupplierProductEntity : IdentifiedEntity, ISupplierProductEntity
    {
        /// <summary>
        /// Starts as an empty HashSet; init blocks replacing the collection afterwards, not
        /// changing its contents.
        /// </summary>
        [EntityField]
        public ICollection<SupplierProductSnapshotEntity> Snapshots { get; init; } = new HashSet<SupplierProductSnapshotEntity>();

        [UsedBySerializer]
        public SupplierProductEntity()
        {
            this.AsNew();
        }

        /// <summary>
        /// Copies the same five fields as Assign without calling it, so a field added to one must
        /// also be added to the other.
        /// </summary>
        public SupplierProductEntity(
            ISupplierProductParameters parameters,
            IEnvironment environment) : this()
        {
            Supplier = parameters.Supplier;
            OfferId = parameters.OfferId;

            //Assign
            Name = parameters.Name;
            Model = parameters.Model;
            MinRetailPrice = parameters.MinRetailPrice;
            PurchasePrice = parameters.PurchasePrice;
            RecommendedRetailPrice = parameters.RecommendedRetailPrice;

            RecordUpdateDateTime = environment.GetNow();

        }

        public void Assign(
           ISupplierProductParameters parameters,
           IEnvironment environment)
        {
            // Both identity checks run before any field is written, so a mismatch throws
            // ArgumentException and leaves the entity unchanged. For example, an entity with
            // OfferId "A" given parameters with OfferId "B" passes the Supplier check and throws
            // at the OfferId check.
            if (Supplier != parameters.Supplier)
            {
                throw new ArgumentException();
            }
            if (OfferId != parameters.OfferId)
            {
                throw new ArgumentException();
            }

            Name = parameters.Name;
            Model = parameters.Model;
            MinRetailPrice = parameters.MinRetailPrice;
            PurchasePrice = parameters.PurchasePrice;
            RecommendedRetailPrice = parameters.RecommendedRetailPrice;

            // Stamped last, after the five fields are copied.
            RecordUpdateDateTime = environment.GetNow();
        }

        [EntityField]
        public Supplier Supplier 
        { 
            get; set;
        }

        [EntityField]
        public string? OfferId
        {
            get; set;
        }

        [EntityField]
        public string Name
        {
            get; set;
        }

        [EntityField]
        public string Model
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
        /// The key holds the same pair that Assign guards, so it stays stable across updates.
        /// </summary>
        public SupplierProductKey GetKey()
        {
            return new SupplierProductKey(Supplier, OfferId);
        }

        public static DatabaseExpression<Func<SupplierProductEntity, bool>> TransformKeyToExpression(
            SupplierProductKey key)
        {
            // Both lambdas hold the same test and must be kept in step when the key changes.
            return new DatabaseExpression<Func<SupplierProductEntity, bool>>(
                x => x.Supplier == key.Supplier &&
                     x.OfferId == key.OfferId,
                x => x.Supplier == key.Supplier && 
                     x.OfferId == key.OfferId
            );
        }
    }
}
