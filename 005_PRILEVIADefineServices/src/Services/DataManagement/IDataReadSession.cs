/*
 * Read side of a data session: each entity set is read whole through All or looked up by key, and
 * the Get methods return the rows tied to one supplier product, shop or snapshot. A session holds
 * the manager's shared lock until it is disposed, so one left undisposed keeps every write session
 * waiting. IDataWriteSession extends this interface, so a write session reads through these same
 * members.
 */
using PRILEVIA.Define.Domain.Data;
using PRILEVIA.Define.Domain.Entities;

namespace PRILEVIA.Define.Services.Services.DataManagement;

public interface IDataReadSession : IDisposable
{
    IKeyedDataSet<ISupplierProductEntity, SupplierProductKey> SupplierProducts { get; }

    IDataSet<ISupplierProductSnapshotEntity> SupplierProductSnapshots { get; }

    IKeyedDataSet<IProductEntity, ProductKey> Products { get; }

    IReadOnlyList<ISupplierProductSnapshotEntity> GetSupplierProductSnapshots(ISupplierProductEntity supplierProduct, Func<ISupplierProductSnapshotEntity, bool>? whereClause = null);

    IDataSet<ISnapshotEntity> Snapshots { get; }

    IKeyedDataSet<IWebPriceEntity, WebPriceKey> WebPrices { get; }

    /// <summary>
    /// startDateTime has no default and must always be passed, even as null; the other filters
    /// default to null.
    /// </summary>
    IReadOnlyList<IWebPriceSnapshotEntity> GetWebPriceSnapshots(string shopId, DateTime? startDateTime, DateTime? endDateTime = default, long? sku = default);

    IReadOnlyList<IProductPriceSnapshotEntity> GetProductPriceSnapshots(string shopId, DateTime? startDateTime = default, DateTime? endDateTime = default, long? sku = default, string? offerId = null);

    IKeyedDataSet<IProductPriceEntity, ProductPriceKey> ProductPrices { get; }

    IDataSet<IReviewEntity> Reviews { get; }

    IKeyedDataSet<IRateEntity, RateKey> Rates { get; }

    IKeyedDataSet<IOrderedProductEntity, OrderedProductKey> OrderedProducts { get; }

    IKeyedDataSet<IMinRetailPriceViolationEntity, MinRetailPriceViolationKey> MinRetailPriceViolations { get; }

    IReadOnlyList<ISnapshotPriceEntity> GetSnapshotPrices(ISnapshotEntity snapshot, Func<ISnapshotPriceEntity, bool>? whereClause = null);
}
