using PRILEVIA.Define.Domain.Entities.Database;

namespace PRILEVIA.Define.Domain.Entities;

public sealed record SupplierProductKey(Supplier Supplier, string? OfferId) : IEntityKey
{
    public SupplierProductKey(ISupplierProductParameters parameters)
        : this(parameters.Supplier, parameters.OfferId)
    {
    }
}

public sealed record ProductKey(string ShopId, string OfferId) : IEntityKey
{
    public ProductKey(IProductParameters parameters)
        : this(parameters.ShopId, parameters.OfferId)
    {
    }
}

public sealed record WebPriceKey(string ShopId, long Sku) : IEntityKey
{
    public WebPriceKey(IWebPriceParameters parameters)
        : this(parameters.ShopId, parameters.Sku)
    {
    }
}

public sealed record ProductPriceKey(string ShopId, long Sku) : IEntityKey
{
    public ProductPriceKey(IProductPriceParameters parameters)
        : this(parameters.ShopId, parameters.Sku)
    {
    }
}

public sealed record RateKey(string ShopId, long Sku) : IEntityKey
{
    public RateKey(IRateParameters parameters)
        : this(parameters.ShopId, parameters.Sku)
    {
    }
}

public sealed record OrderedProductKey(string ShopId, long Sku, long OrderId) : IEntityKey
{
    public OrderedProductKey(IOrderedProductParameters parameters)
        : this(parameters.ShopId, parameters.Sku, parameters.OrderId)
    {
    }
}

public sealed record MinRetailPriceViolationKey(string ShopId, long Sku, DateTime DateTime) : IEntityKey;
