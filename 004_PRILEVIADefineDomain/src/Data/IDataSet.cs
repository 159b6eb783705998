namespace PRILEVIA.Define.Domain.Data;

/// <summary>
/// A set of stored records that can be read whole.
/// </summary>
public interface IDataSet<out T>
{
    IReadOnlyList<T> All { get; }
}
