/*
 * The two averages are nullable, but their counts, RateCount and GroupRateCount, are not.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IRateParameters
{
    string ShopId { get; }
    long Sku { get; }
    double? AverageRate { get; }
    int RateCount { get; }
    double? GroupAverageRate { get; }
    int GroupRateCount { get; }
}
