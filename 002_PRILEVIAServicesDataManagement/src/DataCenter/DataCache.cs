using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Microsoft.EntityFrameworkCore;

using PRILEVIA.Define.Domain.Data;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Services.DataManagement.DbContext;
using PRILEVIA.NetExtension.Extensions;
using PRILEVIA.Define.Domain.Entities.Database;

namespace PRILEVIA.Services.DataManagement.DataCenter
{
    /// <summary>
    /// Кэш данных, загружаемых из базы данных.
    /// </summary>
    /// <typeparam name="TDbContext">Тип контекста данных связанного с этим кэшем.</typeparam>
    /// <typeparam name="TDeclaration">Тип объявления связанных с этим кэшем данных.</typeparam>
    /// <typeparam name="TImplementation">Тип реализации связанных с этим кэшем данных.</typeparam>
    public abstract class DataCache<TDbContext, TDeclaration, TImplementation> : IDataCache<TDeclaration>
        where TDbContext : DbContextBase
        where TDeclaration : IIdentifiedEntity
        where TImplementation : class, TDeclaration
    {
        /// <summary>
        /// Синхронизатор доступа к полям данного экземпляра.
        /// </summary>
        private readonly object _dataLock = new object();

        /// <summary>
        /// Экземпляр <see cref="DbContextBag{TDbContext}"/>, который хранит основной контекст БД с данными.
        /// </summary>
        private readonly DbContextBag<TDbContext> _mainContextBag;

        /// <summary>
        /// Кэшированные данные.
        /// </summary>
        private TImplementation[] _data;

        /// <summary>
        /// Запрос к БД.
        /// </summary>
        private readonly Func<TDbContext, IQueryable<TImplementation>> _dbQueryFunc;

        /// <inheritdoc/>
        IReadOnlyList<TDeclaration> IDataSet<TDeclaration>.All => GetAll();

        /// <inheritdoc cref="DataCache{TDbContext, TDeclaration, TImplementation}"/>
        /// <param name="mainContextBag">Хранилище основного контекста БД.</param>
        /// <param name="dbQueryFunc">Запрос к БД.</param>
        protected DataCache(DbContextBag<TDbContext> mainContextBag, Func<TDbContext, IQueryable<TImplementation>> dbQueryFunc)
        {
            _mainContextBag = mainContextBag;
            _dbQueryFunc = dbQueryFunc;
        }

        /// <summary>
        /// Определяет, был ли загружен (кэширован) объект кэша.
        /// </summary>
        /// <returns><b>True</b> - объект был кэширован ранее (вызывался метод <see cref="GetAll"/>), <b>False</b> - в противном случае.</returns>
        public bool IsDataLoaded()
        {
            lock (_dataLock)
            {
                return _data != null;
            }
        }

        /// <summary>
        /// Возвращает данные коллекции.
        /// </summary>
        public IReadOnlyList<TDeclaration> GetAll()
        {
            return GetAllImpl();
        }

        /// <summary>
        /// Возвращает данные коллекции.
        /// </summary>
        public IReadOnlyList<TImplementation> GetAllImpl()
        {
            lock (_dataLock)
            {
                // Loads only on first access and keeps the array until Clear; the lock makes
                // concurrent first callers wait, so the query runs once.
                return _data ??= _mainContextBag.Execute(mainDbContext =>
                {
                    mainDbContext.CheckNotDisposed();

                    var queryable = _dbQueryFunc(mainDbContext);

                    return PostProcess(queryable).ToArray();
                });
            }
        }

        /// <summary>
        /// Returns the first element of a sequence, or a default value if the
        /// sequence contains no elements.
        /// </summary>
        /// <param name="func">Func delegate with expression.</param>
        public TImplementation FirstOrDefault(DatabaseExpression<Func<TImplementation, bool>> func)
        {
            lock (_dataLock)
            {
                // Answers from the cache when present; otherwise queries the database each time
                // and does not fill the cache.
                if (_data != null)
                {
                    return _data.FirstOrDefault(func.Delegate);
                }
            }

            // The database query runs outside the lock, so it can race with a concurrent load or
            // Clear and read newer or older data than the cache.
            return _mainContextBag.Execute(mainDbContext =>
            {
                mainDbContext.CheckNotDisposed();

                var queryable = _dbQueryFunc(mainDbContext);

                return PostProcess(queryable).FirstOrDefault(func.Expression);
            });
        }

        /// <summary>
        /// Загружает данные коллекции (типа <typeparamref name="TImplementation"/>) из базы данных.
        /// </summary>
        /// <returns>Массив загруженных данных.</returns>
        public TImplementation[] Load()
        {
            // Always queries the database and never reads or updates the cache.
            return _mainContextBag.Execute(mainDbContext =>
            {
                mainDbContext.CheckNotDisposed();

                var queryable = _dbQueryFunc(mainDbContext);

                return PostProcess(queryable).ToArray();
            });
        }

        /// <summary>
        /// Очищает ранее закэшированные объекты. Загрузка данных будет выполнена при следующем вызове метода <see cref="GetAll"/>.
        /// </summary>
        public virtual void Clear()
        {
            lock (_dataLock)
            {
                // Callers already holding the old array keep using it; only later calls reload.
                _data = null;
            }
        }

        /// <summary>
        /// Выполняет постобработку запроса перед выполнением запроса.
        /// </summary>
        /// <param name="source">Коллекция запросов.</param>
        protected abstract IQueryable<TImplementation> PostProcess(IQueryable<TImplementation> source);
    }
}
