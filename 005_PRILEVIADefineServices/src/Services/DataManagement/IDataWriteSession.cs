using PRILEVIA.Define.Domain.Entities;

namespace PRILEVIA.Define.Services.Services.DataManagement;

/// <summary>
/// Changes are kept in the manager's shared context, not a session's own, until ApplyChanges
/// saves them; a session disposed without ApplyChanges leaves them pending for the next.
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
