/*
 * A price row for a snapshot; every field, OfferId included, is nullable, so a row may leave any
 * of them unset.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface ISnapshotPriceParameters
{
    string? OfferId { get; }
    double? Price { get; }
    double? OldPrice { get; }
    double? MarketingPrice { get; }
    double? MarketingSellerPrice { get; }
    double? MinPrice { get; }
    double? PremiumPrice { get; }
    double? OperatorCommission { get; }
}
