/*
 * Record handing a product's shop, offer, tags and minimum marketing price to a write session.
 */
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;

namespace PRILEVIA.Example;

public sealed record ProductParameters(string ShopId, string OfferId, ProductTags Tags, double? MinMarketingPrice) : IProductParameters;
