namespace PRILEVIA.Define.Domain.Entities;

/// <summary>
/// A web price snapshot records the same fields as the web price it copies.
/// </summary>
public interface IWebPriceSnapshotParameters : IWebPriceParameters
{
}
