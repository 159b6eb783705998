using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Internal;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services;
using PRILEVIA.NetExtension.Misc;
using PRILEVIA.Services.DataManagement.Objects;
using PRILEVIA.Services.DataManagement.Properties;

namespace PRILEVIA.Services.DataManagement.DbContext
{
    /// <summary>
    /// Главная база данных.
    /// </summary>
    internal class MainDbContext : BaseMainDbContext
    {
        #region Конструктор

        /// <inheritdoc />
        public MainDbContext(IApplicationContext applicationContext)
            : base(applicationContext, false)
        {
        }

        #endregion Конструктор

        #region Public Methods

        #region Определение отслеживания сущности контекстом

        /// <summary>
        /// Определяет отслеживается ли (knows entity) сущность базы данных поставщика контекстом данных.
        /// </summary>
        /// <param name="supplierProduct">Сущность базы данных поставщика.</param>
        /// <returns>Сущность, отслеживаемая контекстом; в противном случае — исключение <see cref="ArgumentException"/>.</returns>
        public SupplierProductEntity CheckAndGetAttached(ISupplierProductEntity supplierProduct)
        {
            return CheckAndGetAttachedInternal<ISupplierProductEntity, SupplierProductEntity>(supplierProduct);
        }

        /// <summary>
        /// Определяет отслеживается ли (knows entity) сущность продукта магазина контекстом данных.
        /// </summary>
        /// <param name="product">Сущность базы данных продукта.</param>
        /// <returns>Сущность, отслеживаемая контекстом; в противном случае — исключение <see cref="ArgumentException"/>.</returns>
        public ProductEntity CheckAndGetAttached(IProductEntity product)
        {
            return CheckAndGetAttachedInternal<IProductEntity, ProductEntity>(product);
        }

        /// <summary>
        /// Определяет отслеживается ли (knows entity) сущность снимка цен/остатков контекстом данных.
        /// </summary>
        /// <param name="snapshot">Сущность базы данных снимка.</param>
        /// <returns>Сущность, отслеживаемая контекстом; в противном случае — исключение <see cref="ArgumentException"/>.</returns>
        public SnapshotEntity CheckAndGetAttached(ISnapshotEntity snapshot)
        {
            return CheckAndGetAttachedInternal<ISnapshotEntity, SnapshotEntity>(snapshot);
        }

        /// <summary>
        /// Определяет отслеживается ли (knows entity) сущность web-цены/остатка контекстом данных.
        /// </summary>
        /// <param name="webPrice">Сущность базы данных web-цены/остатка.</param>
        /// <returns>Сущность, отслеживаемая контекстом; в противном случае — исключение <see cref="ArgumentException"/>.</returns>
        public WebPriceEntity CheckAndGetAttached(IWebPriceEntity webPrice)
        {
            return CheckAndGetAttachedInternal<IWebPriceEntity, WebPriceEntity>(webPrice);
        }

        /// <summary>
        /// Определяет отслеживается ли (knows entity) сущность цены/остатка контекстом данных.
        /// </summary>
        /// <param name="productPrice">Сущность базы данных цены/остатка.</param>
        /// <returns>Сущность, отслеживаемая контекстом; в противном случае — исключение <see cref="ArgumentException"/>.</returns>
        public ProductPriceEntity CheckAndGetAttached(IProductPriceEntity productPrice)
        {
            return CheckAndGetAttachedInternal<IProductPriceEntity, ProductPriceEntity>(productPrice);
        }

        /// <summary>
        /// Определяет отслеживается ли (knows entity) сущность рейтинга товара контекстом данных.
        /// </summary>
        /// <param name="rate">Сущность базы данных рейтинга товара.</param>
        /// <returns>Сущность, отслеживаемая контекстом; в противном случае — исключение <see cref="ArgumentException"/>.</returns>
        public RateEntity CheckAndGetAttached(IRateEntity rate)
        {
            return CheckAndGetAttachedInternal<IRateEntity, RateEntity>(rate);
        }

        /// <summary>
        /// Определяет отслеживается ли (knows entity) сущность проданного товара контекстом данных.
        /// </summary>
        /// <param name="orderedProduct">Сущность базы данных проданного товара.</param>
        /// <returns>Сущность, отслеживаемая контекстом; в противном случае — исключение <see cref="ArgumentException"/>.</returns>
        public OrderedProductEntity CheckAndGetAttached(IOrderedProductEntity orderedProduct)
        {
            return CheckAndGetAttachedInternal<IOrderedProductEntity, OrderedProductEntity>(orderedProduct);
        }

        #endregion // Определение отслеживания сущности контекстом.

        #endregion Public Methods

        #region Внутренние методы

        /// <summary>
        /// Determines whether given entity object is knows by current database context.
        /// </summary>
        /// <typeparam name="T">Тип сущности, проверяемой на наличие отслеживания контекстом.</typeparam>
        /// <typeparam name="TImpl">Тип сущности, приведение к которому проверяется на отслеживание.</typeparam>
        /// <param name="entity">Сущность БД, проверяемая на отслеживание контекстом данных (<see cref="MainDbContext"/>).</param>
        /// <returns><paramref name="entity"/> - если <paramref name="entity"/> хранима контекстом данных; в противном случае — исключение.</returns>
        private TImpl CheckAndGetAttachedInternal<T, TImpl>(T entity)
            where T : IIdentifiedEntity
            where TImpl : T
        {
            string typeName = typeof(TImpl).Name;
            TImpl typedEntity;

            // Only the concrete EF entity type can be tracked, so other implementations of the
            // interface are rejected before any lookup.
            if (entity is TImpl me)
            {
                typedEntity = me;
            }
            else
            {
                throw new ArgumentException(string.Format(Resources.MainContext_CheckAndGetAttachedInternal_Specified_entity_is_not_database_entity, typeName));
            }

            // Checks only that the entity is already tracked; an entity that is not tracked is
            // never attached here.
            bool isAttached = IsAttached(typedEntity);
            if (!isAttached)
            {
                throw new ArgumentException(string.Format(Resources.MainContext_CheckAndGetAttachedInternal_Specified__entity_is_not_attached_to_the_current_database_context, typeName));
            }

            return typedEntity;
        }

        #endregion // Внутренние методы

        #region Дополнительные методы

        /// <summary>
        /// Возвращает true, если данная сущность отслеживается контекстом данных.
        /// </summary>
        /// <typeparam name="T">Тип отслеживаемой сущности.</typeparam>
        /// <param name="entity">Сущность БД, проверяемая на отслеживание контекстом данных (<see cref="MainDbContext"/>).</param>
        /// <returns>True — если сущность отслеживается, false — в противном случае.</returns>
        private bool IsAttached<T>(T entity)
            where T : IIdentifiedEntity
        {
            // Goes through the internal state manager to read the entry; GetOrCreateEntry builds
            // an entry when none exists, and such an entry reports Detached.
            var entry = new EntityEntry(BaseTypeCast<IDbContextDependencies>.Do(this).StateManager.GetOrCreateEntry(entity));
            return entry.State != EntityState.Detached;
        }

        #endregion
    }
}
