using System.Collections;

namespace PRILEVIA.NetExtension.Extensions;

public static class EnumerableExtensions
{
    /// <summary>
    /// Projects the items of an untyped sequence.
    /// </summary>
    public static IEnumerable<T> SelectFrom<T>(this IEnumerable source, Func<object, T> selector)
    {
        foreach (object item in source)
            yield return selector(item);
    }

    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
            action(item);
    }

    /// <summary>
    /// Runs the query to its end and drops the rows, for the side effects of reading them (a
    /// database context then tracks them).
    /// </summary>
    public static void Fetch<T>(this IQueryable<T> query)
    {
        using IEnumerator<T> enumerator = query.GetEnumerator();
        while (enumerator.MoveNext())
        {
        }
    }
}
