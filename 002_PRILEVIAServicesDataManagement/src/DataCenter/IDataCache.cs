using System.Collections.Generic;
using PRILEVIA.Define.Domain.Data;

namespace PRILEVIA.Services.DataManagement.DataCenter;

/// <summary>
/// Кэш данных из БД
/// </summary>
public interface IDataCache
{
    /// <summary>
    /// Сбросить данные
    /// </summary>
    void Clear();
}

/// <summary>
/// Кэш данных из БД
/// </summary>
public interface IDataCache<out T> : IDataCache, IDataSet<T>
{
    /// <summary>
    /// Загрузить все сущности в память
    /// </summary>
    IReadOnlyList<T> GetAll();
}
