namespace PRILEVIA.Define.Domain.Entities;

// A stored entity is its own parameters: it can be read back through them.

public interface ISupplierProductEntity : IIdentifiedEntity, ISupplierProductParameters, IKeyedEntity<SupplierProductKey>
{
}

public interface ISupplierProductSnapshotEntity : IIdentifiedEntity, ISupplierProductSnapshotParameters
{
}

public interface IProductEntity : IIdentifiedEntity, IProductParameters, IKeyedEntity<ProductKey>
{
}

public interface ISnapshotEntity : IIdentifiedEntity, ISnapshotParameters
{
}

public interface ISnapshotPriceEntity : IIdentifiedEntity, ISnapshotPriceParameters
{
}

public interface IWebPriceEntity : IIdentifiedEntity, IWebPriceParameters, IKeyedEntity<WebPriceKey>
{
}

public interface IWebPriceSnapshotEntity : IIdentifiedEntity, IWebPriceSnapshotParameters
{
}

public interface IProductPriceEntity : IIdentifiedEntity, IProductPriceParameters, IKeyedEntity<ProductPriceKey>
{
}

public interface IProductPriceSnapshotEntity : IIdentifiedEntity, IProductPriceSnapshotParameters
{
}

public interface IReviewEntity : IIdentifiedEntity, IReviewParameters
{
}

public interface IRateEntity : IIdentifiedEntity, IRateParameters, IKeyedEntity<RateKey>
{
}

public interface IOrderedProductEntity : IIdentifiedEntity, IOrderedProductParameters, IKeyedEntity<OrderedProductKey>
{
}

public interface IMinRetailPriceViolationEntity : IIdentifiedEntity, IMinRetailPriceViolationParameters, IKeyedEntity<MinRetailPriceViolationKey>
{
}
