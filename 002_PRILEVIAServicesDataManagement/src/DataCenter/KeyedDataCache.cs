using System;
using System.Collections.Generic;
using System.Linq;
using PRILEVIA.Define.Domain.Data;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Services.DataManagement.DbContext;

namespace PRILEVIA.Services.DataManagement.DataCenter;

/// <summary>
/// Общая реализация ключевого кэша данных, которая поддерживает обновление
/// и синхронизацию кэшированных данных из базы данных.
/// </summary>
public abstract class KeyedDataCache<TDbContext, TDeclaration, TImplementation, TKey> :
    DataCache<TDbContext, TDeclaration, TImplementation>,
    IKeyedDataSet<TDeclaration, TKey>
    where TDbContext : DbContextBase
    where TDeclaration : IIdentifiedEntity, IKeyedEntity<TKey>
    where TImplementation : class, TDeclaration, IKeyedEntity<TKey>
    where TKey : IEntityKey
{
    /// <summary>
    /// Словарь с объектами, проиндексированными по их первичным ключам.
    /// </summary>
    private Dictionary<TKey, TImplementation> _indexedData;

    /// <summary>
    /// Объект для синхронизации при обращении к индексированным данным.
    /// </summary>
    private readonly object _indexedDataLock = new();

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="mainContextBag">Основной экземпляр контекста БД</param>
    /// <param name="dbQueryFunc">Функция загрузки данных из БД</param>
    protected KeyedDataCache(DbContextBag<TDbContext> mainContextBag, Func<TDbContext, IQueryable<TImplementation>> dbQueryFunc) :
        base(mainContextBag, dbQueryFunc)
    {
    }

    /* IKeyedDataSet implementation */

    public TImplementation FindByKeyImpl(TKey key, bool useIndexes)
    {
        if (useIndexes)
        {
            lock (_indexedDataLock)
            {
                if (_indexedData == null)
                {
                    // The index is built once from the loaded records and kept until Clear;
                    // ToDictionary throws if two records share a key.
                    _indexedData = GetAllImpl().ToDictionary(x => x.GetKey(), x => x);
                }

                // A missing key gives null, not an exception.
                return _indexedData.GetValueOrDefault(key);
            }
        }

        // Without the index each lookup searches the loaded records, which avoids holding the
        // index lock.
        return GetAllImpl().FindByKey(key);
    }

    /// <summary>
    /// Сбросить данные кэша
    /// </summary>
    public override void Clear()
    {
        lock (_indexedDataLock)
        {
            // The index and the base data are cleared under the index lock, so the next indexed
            // lookup rebuilds it from reloaded records.
            _indexedData = null;
            base.Clear();
        }
    }
}
