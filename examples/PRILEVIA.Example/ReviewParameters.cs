/*
 * Record handing one review, a rate for a shop's SKU at a time, to a write session.
 */
using PRILEVIA.Define.Domain.Entities;

namespace PRILEVIA.Example;

public sealed record ReviewParameters(string ShopId, long Sku, int Rate, DateTime DateTime) : IReviewParameters;
