using PRILEVIA.Define.Domain.Data;
using PRILEVIA.Define.Domain.Entities;

namespace PRILEVIA.Define.Services.Services.DataManagement;

/// <summary>
/// The shop data store. Sessions share one lock: read sessions run side by side, a write session
/// runs alone; each holds the lock until it is disposed.
/// </summary>
public interface IDataManager : ISingletonResolvableObject
{
    /// <summary>
    /// With useCache false, cached rows are dropped and read again from the database.
    /// </summary>
    IDataReadSession CreateReadSession(bool useCache);

    IDataWriteSession CreateWriteSession();
}

public interface IDataReadSession : IDisposable
{
    IKeyedDataSet<ISupplierProductEntity, SupplierProductKey> SupplierProducts { get; }

    IDataSet<ISupplierProductSnapshotEntity> SupplierProductSnapshots { get; }

    IKeyedDataSet<IProductEntity, ProductKey> Products { get; }

    IReadOnlyList<ISupplierProductSnapshotEntity> GetSupplierProductSnapshots(ISupplierProductEntity supplierProduct, Func<ISupplierProductSnapshotEntity, bool>? whereClause = null);

    IDataSet<ISnapshotEntity> Snapshots { get; }

    IKeyedDataSet<IWebPriceEntity, WebPriceKey> WebPrices { get; }

    IReadOnlyList<IWebPriceSnapshotEntity> GetWebPriceSnapshots(string shopId, DateTime? startDateTime, DateTime? endDateTime = default, long? sku = default);

    IReadOnlyList<IProductPriceSnapshotEntity> GetProductPriceSnapshots(string shopId, DateTime? startDateTime = default, DateTime? endDateTime = default, long? sku = default, string? offerId = null);

    IKeyedDataSet<IProductPriceEntity, ProductPriceKey> ProductPrices { get; }

    IDataSet<IReviewEntity> Reviews { get; }

    IKeyedDataSet<IRateEntity, RateKey> Rates { get; }

    IKeyedDataSet<IOrderedProductEntity, OrderedProductKey> OrderedProducts { get; }

    IKeyedDataSet<IMinRetailPriceViolationEntity, MinRetailPriceViolationKey> MinRetailPriceViolations { get; }

    IReadOnlyList<ISnapshotPriceEntity> GetSnapshotPrices(ISnapshotEntity snapshot, Func<ISnapshotPriceEntity, bool>? whereClause = null);
}

/// <summary>
/// Changes are kept in the session's context until ApplyChanges saves them.
/// </summary>
public interface IDataWriteSession : IDataReadSession
{
    ISupplierProductEntity CreateOrUpdateSupplierProduct(ISupplierProductParameters supplierProduct);

    ISupplierProductSnapshotEntity CreateSupplierProductSnapshot(ISupplierProductSnapshotParameters supplierProductSnapshot, ISupplierProductEntity supplierProductEntity, DateTime snapshotTime);

    IProductEntity CreateOrUpdateProduct(IProductParameters product);

    ISnapshotEntity CreateSnapshot(ISnapshotParameters snapshot);

    ISnapshotPriceEntity CreateSnapshotPrice(ISnapshotPriceParameters recordParameters, ISnapshotEntity snapshot);

    IWebPriceEntity CreateOrUpdateWebPrice(IWebPriceParameters webPrice);

    IProductPriceEntity CreateOrUpdateProductPrice(IProductPriceParameters productPrice);

    IRateEntity CreateOrUpdateRate(IRateParameters rate);

    IReviewEntity CreateReview(IReviewParameters recordParameters);

    IReviewEntity[] AssignReviews(string shopId, IEnumerable<IReviewParameters> recordParameters);

    IWebPriceSnapshotEntity CreateWebPriceSnapshot(IWebPriceSnapshotParameters recordParameters);

    IOrderedProductEntity CreateOrUpdateOrderedProduct(IOrderedProductParameters orderedProduct);

    IProductPriceSnapshotEntity CreateProductPriceSnapshot(IProductPriceSnapshotParameters recordParameters);

    IMinRetailPriceViolationEntity CreateMinRetailPriceViolation(IMinRetailPriceViolationParameters minRetailPriceViolation);

    void ApplyChanges();

    /// <summary>
    /// From now on, this session finds existing rows through an index of the cached rows.
    /// </summary>
    void EnableBatchMode();
}
