namespace PRILEVIA.Define.Domain.Entities;

/// <summary>
/// A product price snapshot records the same fields as the product price it copies.
/// </summary>
public interface IProductPriceSnapshotParameters : IProductPriceParameters
{
}
