using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using PRILEVIA.Define.Domain.Types;

namespace PRILEVIA.Services.DataManagement.Converters;

/// <summary>
/// Stores Money as its decimal amount.
/// </summary>
internal sealed class MoneyToDecimalConverter : ValueConverter<Money, decimal>
{
    public MoneyToDecimalConverter()
        : base(money => money.Amount, amount => new Money(amount))
    {
    }
}
