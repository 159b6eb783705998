namespace PRILEVIA.Define.Domain.Entities;

// A stored entity is its own parameters: it can be read back through them.

public interface ISupplierProductEntity : IIdentifiedEntity, ISupplierProductParameters, IKeyedEntity<SupplierProductKey>
{
}
