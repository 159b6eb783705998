using PRILEVIA.Define.Domain.Entities;

namespace PRILEVIA.Define.Domain.Data;

/// <summary>
/// A set of stored records that can be read whole.
/// </summary>
public interface IDataSet<out T>
{
    IReadOnlyList<T> All { get; }
}

/// <summary>
/// A set of stored records, each with a key of its own; FindByKey looks one up in All.
/// </summary>
public interface IKeyedDataSet<out T, TKey> : IDataSet<T>
{
}

public static class KeyedDataSetExtensions
{
    /// <summary>
    /// The first entity whose key equals the given one, or null.
    /// </summary>
    public static T? FindByKey<T, TKey>(this IEnumerable<T> source, TKey key)
        where T : IKeyedEntity<TKey>
    {
        return source.FirstOrDefault(x => EqualityComparer<TKey>.Default.Equals(x.GetKey(), key));
    }
}
