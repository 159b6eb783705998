using PRILEVIA.Define.Domain.Entities;

namespace PRILEVIA.Define.Domain.Data;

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
