namespace PRILEVIA.Define.Domain.Data;

/// <summary>
/// A set of stored records, each with a key of its own; FindByKey looks one up in All.
/// </summary>
public interface IKeyedDataSet<out T, TKey> : IDataSet<T>
{
}
