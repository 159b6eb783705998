/*
 * An entity's own key, which FindByKey compares with the default equality comparer.
 */
namespace PRILEVIA.Define.Domain.Entities;

public interface IKeyedEntity<TKey>
{
    TKey GetKey();
}
