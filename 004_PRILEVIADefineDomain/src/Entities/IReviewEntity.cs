/*
 * A stored review; it has no key, so FindByKey cannot be used on it.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IReviewEntity : IIdentifiedEntity, IReviewParameters
{
}
