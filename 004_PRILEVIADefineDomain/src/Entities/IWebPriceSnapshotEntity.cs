/*
 * A stored copy of a web price, with no key of its own.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IWebPriceSnapshotEntity : IIdentifiedEntity, IWebPriceSnapshotParameters
{
}
