using System;
using PRILEVIA.Services.DataManagement.DbContext;

// ReSharper disable once InconsistentNaming
namespace PRILEVIA.Services.DataManagement.DataCenter;

/// <summary>
/// Контейнер для использования контекста базы данных в нескольких потоках
/// </summary>
public class DbContextBag<T> where T : DbContextBase
{
    /// <summary>
    /// Контекст базы данных
    /// </summary>
    private readonly T _dbContext;

    /// <summary>
    /// Конструктор
    /// </summary>
    public DbContextBag(T dbContext)
    {
        _dbContext = dbContext;
    }

    /// <summary>
    /// Метод для выполнения указанного действия над контекстом базы данных в монопольном режиме
    /// </summary>
    public void Execute(Action<T> func)
    {
        // Every caller locks the context's SyncRoot, so any other code that locks the same object
        // is serialized with these calls.
        lock (_dbContext.SyncRoot)
        {
            func(_dbContext);
        }
    }

    /// <summary>
    /// Метод для выполнения указанного действия над контекстом базы данных в монопольном режиме с получением результата
    /// </summary>
    public TRes Execute<TRes>(Func<T, TRes> func)
    {
        lock (_dbContext.SyncRoot)
        {
            // Returning inside the lock releases it only after func finishes, so a deferred query
            // built here would run after the lock is released.
            return func(_dbContext);
        }
    }
}
