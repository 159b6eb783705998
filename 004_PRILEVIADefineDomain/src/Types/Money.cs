namespace PRILEVIA.Define.Domain.Types;

/// <summary>
/// An amount of money; stored as a decimal.
/// </summary>
public readonly record struct Money(decimal Amount);
