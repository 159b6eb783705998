/*
 * Gives read and write sessions over one Entity Framework Core context, MainDbContext, with a
 * cache layered over each entity set. The manager owns the context and wraps it in a DbContextBag
 * that every query and change goes through. It registers ten caches, and ResetCache clears all of
 * them together. CreateReadSession and CreateWriteSession take the read or write side of a shared
 * lock and hand the token to the session, which releases it on Dispose. Write sessions find
 * existing records by key, check identifying fields, then update or add entities; nothing is saved
 * until ApplyChanges calls SaveChanges, which clears the caches once rows were written or the save
 * failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using PRILEVIA.Define.Domain.Data;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Domain.Exceptions;
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.DataManagement;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.NetExtension.Extensions;
using PRILEVIA.NetExtension.Misc;
using PRILEVIA.Services.DataManagement.DbContext;
using PRILEVIA.Services.DataManagement.Objects;

namespace PRILEVIA.Services.DataManagement.DataCenter
{
	/// <summary>
	/// Holds one context for its whole life, and every session created here reads and writes
	/// through that context and the shared caches. Entities added by one write session stay tracked
	/// in the context until ApplyChanges runs.
	/// </summary>
	internal sealed class DataManager : IDataManager, IDisposable
	{
	    /// <summary>
	    /// Passed to entity constructors and Assign calls in write sessions; DataReadSession
	    /// exposes it to subclasses as Environment.
	    /// </summary>
	    private readonly IEnvironment _environment;
	    /// <summary>
	    /// The single context behind every cache and session; Dispose disposes it.
	    /// </summary>
	    private readonly MainDbContext _mainContext;
	    /// <summary>
	    /// Every context access in this class goes through this bag's Execute, and each cache
	    /// receives the same bag for its own queries.
	    /// </summary>
	    private readonly DbContextBag<MainDbContext> _mainContextBag;
	    private readonly ProductDataCache _products;
	    private readonly SupplierProductDataCache _supplierProducts;
	    private readonly SupplierProductSnapshotDataCache _supplierProductSnapshots;
	    private readonly SnapshotDataCache _snapshots;
	    private readonly WebPriceDataCache _webPrices;
	    private readonly ProductPriceDataCache _productPrices;
	    private readonly ReviewDataCache _reviews;
	    private readonly RateDataCache _rates;
	    private readonly OrderedProductDataCache _orderedProducts;
	    private readonly MinRetailPriceViolationDataCache _minRetailPriceViolations;
	    /// <summary>
	    /// Read sessions hold a token from EnterRead and write sessions one from EnterWrite; each
	    /// token is released when its session is disposed.
	    /// </summary>
	    private readonly ReaderWriterLockEx _sessionReadWriteLock = new ReaderWriterLockEx();
	    /// <summary>
	    /// Filled only by RegisterCache in the constructor, so ResetCache reaches exactly the ten
	    /// caches assigned to the fields above.
	    /// </summary>
	    private readonly List<IDataCache> _dataCaches = new List<IDataCache>();

		public DataManager(MainDbContext mainContext, IEnvironment environment)
		{
		    _environment = environment;

			_mainContext = mainContext;
			_mainContextBag = new DbContextBag<MainDbContext>(_mainContext);

            // Each cache receives the shared bag and a selector that picks its DbSet from the
            // context it is given. The instance RegisterCache returns is stored in the typed field
            // that sessions read through the accessor properties.
            _products = RegisterCache(new ProductDataCache(_mainContextBag,
                c => c.Products));
            _supplierProducts = RegisterCache(new SupplierProductDataCache(_mainContextBag,
                c => c.SupplierProducts));
            _supplierProductSnapshots = RegisterCache(new SupplierProductSnapshotDataCache(_mainContextBag, 
                c => c.SupplierProductSnapshots));
            _snapshots = RegisterCache(new SnapshotDataCache(_mainContextBag, 
                c => c.Snapshots));
		    _webPrices = RegisterCache(new WebPriceDataCache(_mainContextBag, 
                c => c.WebPrices));
            _productPrices = RegisterCache(new ProductPriceDataCache(_mainContextBag, 
                c => c.ProductPrices));
            _reviews = RegisterCache(new ReviewDataCache(_mainContextBag, 
                c => c.Reviews));
            _rates = RegisterCache(new RateDataCache(_mainContextBag, 
                c => c.Rates));
            _orderedProducts = RegisterCache(new OrderedProductDataCache(_mainContextBag, 
                c => c.OrderedProducts));
		    _minRetailPriceViolations = RegisterCache(new MinRetailPriceViolationDataCache(_mainContextBag,
		        c => c.MinRetailPriceViolations));
		}

	    /// <summary>
	    /// Empties every registered cache. It runs for a read session that asks for no cache, and
	    /// after a save that wrote rows or failed.
	    /// </summary>
	    private void ResetCache()
	    {
	        foreach (var cache in _dataCaches)
	            cache.Clear();
	    }

        #region IDataManager Members

	    IDataReadSession IDataManager.CreateReadSession(bool useCache)
	    {
	        // The caches are cleared before EnterRead is called, so a session created with
	        // useCache false starts from empty caches.
	        if (!useCache)
	            ResetCache();

	        // The lock token goes into the session, which keeps the read side held until it is
	        // disposed.
	        return new DataReadSession(this, _sessionReadWriteLock.EnterRead());
	    }

	    IDataWriteSession IDataManager.CreateWriteSession()
	    {
	        // Works like a read session but holds the write side; DataWriteSession derives from
	        // DataReadSession, so it reads through the same caches.
	        return new DataWriteSession(this, _sessionReadWriteLock.EnterWrite());
	    }

	    #endregion

		public void Dispose()
		{
		    // The context is disposed inside the bag's Execute, and the session lock is disposed
		    // only after that.
		    _mainContextBag.Execute(c =>
		    {
		        _mainContext.Dispose();
		    });

			_sessionReadWriteLock.Dispose();
		}

	    /// <summary>
	    /// Returns its argument unchanged, so the constructor can register and assign a cache in
	    /// one expression.
	    /// </summary>
	    private T RegisterCache<T>(T cache)
	        where T : IDataCache
	    {
	        _dataCaches.Add(cache);
	        return cache;
	    }

		/// <summary>
		/// Read access bound to one DataManager. It keeps no data of its own and reads through the
		/// owner's caches and context, so all sessions share the same cache instances.
		/// </summary>
		private class DataReadSession : IDataReadSession, IDisposable
		{
		    private readonly DataManager _owner;
		    /// <summary>
		    /// Token taken from the owner's lock; disposing the session disposes it.
		    /// </summary>
		    private readonly IDisposable _lockToken;

	        /// <summary>
	        /// Lets DataWriteSession reach the owner's private ResetCache after a save.
	        /// </summary>
	        protected DataManager Owner => _owner;

		    /// <summary>
		    /// Both overloads pass the work to the owner's bag, so derived sessions never touch the
		    /// context directly.
		    /// </summary>
		    protected void ExecuteMainContext(Action<MainDbContext> action)
		    {
		        _owner._mainContextBag.Execute(action);
		    }

	        protected T ExecuteMainContext<T>(Func<MainDbContext, T> func)
	        {
	            return _owner._mainContextBag.Execute(func);
	        }

            protected IEnvironment Environment => _owner._environment;

		    public DataReadSession(DataManager owner, IDisposable lockToken)
		    {
		        _owner = owner;
		        _lockToken = lockToken;
		    }

		    public IKeyedDataSet<ISupplierProductEntity, SupplierProductKey> SupplierProducts
		    {
		        get { return SupplierProductAccessor; }
		    }

		    IDataSet<ISupplierProductSnapshotEntity> IDataReadSession.SupplierProductSnapshots
		    {
		        get { return SupplierProductSnapshotAccessor; }
		    }

		    public IKeyedDataSet<IProductEntity, ProductKey> Products
		    {
		        get { return ProductAccessor; }
		    }

		    /// <summary>
		    /// The snapshots of this product are queried so the context attaches them all to
		    /// productImpl.Snapshots. whereClause is then applied in memory to that collection.
		    /// </summary>
		    public IReadOnlyList<ISupplierProductSnapshotEntity> GetSupplierProductSnapshots(ISupplierProductEntity supplierProduct, Func<ISupplierProductSnapshotEntity, bool> whereClause = null)
		    {
		        return ExecuteMainContext(context =>
		        {
		            var productImpl = context.CheckAndGetAttached(supplierProduct);
                    context.SupplierProductSnapshots.Where(x => x.SupplierProductId == productImpl.Id).Fetch();

                    // A null whereClause keeps every snapshot. ToArray copies the result, so later
                    // additions to the Snapshots collection do not appear in the returned list.
                    return productImpl.Snapshots.Where(x => whereClause == null || whereClause(x)).ToArray();
		        });
		    }

		    IDataSet<ISnapshotEntity> IDataReadSession.Snapshots
		    {
		        get { return SnapshotAccessor; }
		    }

		    IKeyedDataSet<IWebPriceEntity, WebPriceKey> IDataReadSession.WebPrices
		    {
		        get { return WebPriceAccessor; }
		    }

            /// <summary>
            /// ShopId is always filtered; each other filter is added only when its value is given,
            /// and both time bounds are inclusive. For example, with startDateTime 10:00 and
            /// endDateTime 12:00, rows stamped 10:00, 11:30 and 12:00 are returned and 12:01 is
            /// not. Passing null for startDateTime drops the lower bound.
            /// </summary>
            public IReadOnlyList<IWebPriceSnapshotEntity> GetWebPriceSnapshots(string shopId, DateTime? startDateTime, DateTime? endDateTime = default, long? sku = default)
            {
                return ExecuteMainContext(context =>
                {
                    var query = context.WebPriceSnapshots.Where(x => x.ShopId == shopId);

                    if (endDateTime.HasValue)
                        query = query.Where(x => x.RecordUpdateDateTime <= endDateTime);

                    if (startDateTime.HasValue)
                        query = query.Where(x => x.RecordUpdateDateTime >= startDateTime);

                    if (sku.HasValue)
                        query = query.Where(x => x.Sku == sku.Value);

                    // ToArray runs the composed query inside Execute, so the array is filled
                    // before the bag call returns.
                    return query.ToArray();
                });
            }

		    /// <summary>
		    /// Filters the same way as GetWebPriceSnapshots and adds an exact offerId match. Every
		    /// filter except ShopId is optional, so a call with only shopId returns all of that
		    /// shop's product price snapshots.
		    /// </summary>
		    public IReadOnlyList<IProductPriceSnapshotEntity> GetProductPriceSnapshots(string shopId, DateTime? startDateTime = default, DateTime? endDateTime = default, long? sku = default, string offerId = null)
		    {
		        return ExecuteMainContext(context =>
		        {
		            var query = context.ProductPriceSnapshots.Where(x => x.ShopId == shopId);

                    if (startDateTime.HasValue)
                        query = query.Where(x => x.RecordUpdateDateTime >= startDateTime);

                    if (endDateTime.HasValue)
                        query = query.Where(x => x.RecordUpdateDateTime <= endDateTime);

                    if (sku.HasValue)
                        query = query.Where(x => x.Sku == sku.Value);

                    // offerId is compared only when it is not null, so null matches any offer.
                    if (offerId != null)
		                query = query.Where(x => x.OfferId == offerId);

		            return query.ToArray();
		        });
		    }

		    IKeyedDataSet<IProductPriceEntity, ProductPriceKey> IDataReadSession.ProductPrices
		    {
		        get { return ProductPriceAccessor; }
		    }

		    IDataSet<IReviewEntity> IDataReadSession.Reviews
		    {
		        get { return ReviewAccessor; }
		    }

		    IKeyedDataSet<IRateEntity, RateKey> IDataReadSession.Rates
		    {
		        get { return RateAccessor; }
		    }

		    IKeyedDataSet<IOrderedProductEntity, OrderedProductKey> IDataReadSession.OrderedProducts
		    {
		        get { return OrderedProductAccessor; }
		    }

		    IKeyedDataSet<IMinRetailPriceViolationEntity, MinRetailPriceViolationKey> IDataReadSession.MinRetailPriceViolations
		    {
		        get { return MinRetailPriceViolationAccessor; }
		    }

		    /// <summary>
		    /// These are the owner's single cache instances, not per-session copies.
		    /// </summary>
		    protected DataManager.ProductDataCache ProductAccessor => _owner._products;
		    protected DataManager.SupplierProductDataCache SupplierProductAccessor => _owner._supplierProducts;
		    protected DataManager.SupplierProductSnapshotDataCache
                SupplierProductSnapshotAccessor => _owner._supplierProductSnapshots;
		    protected DataManager.SnapshotDataCache
                SnapshotAccessor => _owner._snapshots;
		    protected DataManager.WebPriceDataCache WebPriceAccessor => _owner._webPrices;
		    protected DataManager.ProductPriceDataCache ProductPriceAccessor => _owner._productPrices;
		    protected DataManager.ReviewDataCache ReviewAccessor => _owner._reviews;
		    protected DataManager.RateDataCache RateAccessor => _owner._rates;
		    protected DataManager.OrderedProductDataCache OrderedProductAccessor => _owner._orderedProducts;

		    protected DataManager.MinRetailPriceViolationDataCache
                MinRetailPriceViolationAccessor => _owner._minRetailPriceViolations;

		    public IReadOnlyList<ISnapshotPriceEntity> GetSnapshotPrices(ISnapshotEntity snapshot, Func<ISnapshotPriceEntity, bool> whereClause = null)
		    {
		        return ExecuteMainContext(context =>
		        {
		            // Without a predicate, the SnapshotId filter and the read run as one query.
		            // With a predicate, AsEnumerable keeps the SnapshotId filter in the database
		            // and applies whereClause in memory, because a Func delegate cannot be
		            // translated to SQL.
		            if (whereClause == null)
		                return context.SnapshotPrices.Where(x => x.SnapshotId == snapshot.Id).ToArray<ISnapshotPriceEntity>();

		            return context.SnapshotPrices.Where(x => x.SnapshotId == snapshot.Id).AsEnumerable().Where(whereClause).ToArray();
		        });
            }

            /// <summary>
            /// Releases the side of the lock taken at creation; the caches and the context stay
            /// with the owner.
            /// </summary>
            public void Dispose()
		    {
		        _lockToken.Dispose();
		    }
		}

		/// <summary>
		/// Extends a read session with creation and update of entities. Each change is only made in
		/// the context and is written to the database by ApplyChanges.
		/// </summary>
		private sealed class DataWriteSession : DataReadSession, IDataWriteSession
		{
			/// <summary>
			/// Set by EnableBatchMode and never cleared. While it is set, each CreateOrUpdate
			/// lookup goes through the cache and passes true to FindByKeyImpl.
			/// </summary>
			private bool _batchMode;

			public DataWriteSession(DataManager owner, IDisposable lockToken)
                : base(owner, lockToken)
			{
			}

            /// <summary>
            /// Starts a chain of CheckProperty calls on an entity already found by key.
            /// </summary>
            private static PropertyEqualityChecker<T> StartEqualityCheck<T>(T obj)
                where T : IIdentifiedEntity
            {
                return new PropertyEqualityChecker<T>(obj);
            }

		    public ISupplierProductEntity CreateOrUpdateSupplierProduct(ISupplierProductParameters supplierProduct)
		    {
		        // The key is built from the incoming parameters and used only for the lookup
		        // below.
		        var supplierProductKey = new SupplierProductKey(supplierProduct);

		        // The cache lookup is chosen when batch mode is on or the cache reports its data
		        // loaded. Otherwise FirstOrDefault runs with the key turned into an expression. A
		        // null result means no record with this key was found, and a new entity is
		        // created.
		        SupplierProductEntity existing = SearchOnAddUseCacheSettings.Instrument || _batchMode || SupplierProductAccessor.IsDataLoaded() 
		            ? SupplierProductAccessor.FindByKeyImpl(supplierProductKey, _batchMode)
                    : SupplierProductAccessor.FirstOrDefault(SupplierProductEntity.TransformKeyToExpression(supplierProductKey));
		        if (existing != null)
		        {
		            // A record found by key must still match the incoming Supplier and OfferId.
		            // Any difference throws EntityPropertyMismatchException before Assign or the
		            // snapshot step runs, so the call changes nothing.
		            StartEqualityCheck(existing)
		                .CheckProperty(existing.Supplier, supplierProduct.Supplier, "Supplier")
		                .CheckProperty(existing.OfferId, supplierProduct.OfferId, "OfferId");

		            ExecuteMainContext(mainContext =>
		            {
		                // The found entity may come from the cache, so it goes through
		                // CheckAndGetAttached before Assign changes it.
		                mainContext.CheckAndGetAttached(existing);
		                existing.Assign(supplierProduct, Environment);
		            });
		        }
		        else
		        {
		            ExecuteMainContext(mainContext =>
		            {
		                existing = new SupplierProductEntity(supplierProduct, Environment);
		                mainContext.SupplierProducts.Add(existing);
		            });
		        }

                // The update path and the create path both end here, so each successful call adds
                // one new snapshot linked to the resulting entity, even when Assign changed
                // nothing.
                ExecuteMainContext(mainContext =>
                {
                    var snapshot = new SupplierProductSnapshotEntity(new SupplierProductSnapshotParameters(
                        existing.GetValueOrThrow()), existing, Environment);
                    mainContext.SupplierProductSnapshots.Add(snapshot);
                });

		        return existing.GetValueOrThrow();
		    }

		    public ISupplierProductSnapshotEntity CreateSupplierProductSnapshot(
                ISupplierProductSnapshotParameters supplierProductSnapshot, ISupplierProductEntity supplierProductEntity, DateTime snapshotTime)
		    {
		        return ExecuteMainContext(mainContext =>
		        {
		            // The object initializer runs after the constructor, so snapshotTime replaces
		            // any RecordUpdateDateTime the constructor set. The product goes through
		            // CheckAndGetAttached before the snapshot is linked to it.
		            var snapshot = new SupplierProductSnapshotEntity(supplierProductSnapshot,
		                mainContext.CheckAndGetAttached(supplierProductEntity), Environment)
		            {
		                RecordUpdateDateTime = snapshotTime
		            };
		            mainContext.SupplierProductSnapshots.Add(snapshot);

		            return snapshot;
		        });
		    }

		    public IProductEntity CreateOrUpdateProduct(IProductParameters product)
		    {
		        var productKey = new ProductKey(product);

                // Uses the same lookup rule as CreateOrUpdateSupplierProduct. Identity is checked
                // on ShopId and OfferId, and unlike that method no snapshot is recorded.
                ProductEntity existing = SearchOnAddUseCacheSettings.Instrument || _batchMode || ProductAccessor.IsDataLoaded()
		            ? ProductAccessor.FindByKeyImpl(productKey, _batchMode)
                    : ProductAccessor.FirstOrDefault(ProductEntity.TransformKeyToExpression(productKey));
		        if (existing != null)
		        {
		            StartEqualityCheck(existing)
		                .CheckProperty(existing.ShopId, product.ShopId, "ShopId")
		                .CheckProperty(existing.OfferId, product.OfferId, "OfferId");

                    return ExecuteMainContext(mainContext =>
		            {
		                mainContext.CheckAndGetAttached(existing);
		                existing.Assign(product, Environment);

		                return existing;
		            });
		        }
		        
                // Reached only when no record has the key. Add marks the new entity as Added, and
                // the next SaveChanges inserts it.
                return ExecuteMainContext(mainContext =>
		        {
		            existing = new ProductEntity(product, Environment);
		            mainContext.Products.Add(existing);

		            return existing;
		        });
		    }

		    public ISnapshotEntity CreateSnapshot(ISnapshotParameters snapshot)
		    {
                // No key lookup happens here, so two calls with the same parameters add two
                // snapshots.
                return ExecuteMainContext(mainContext =>
		        {
		            var entity = new SnapshotEntity(snapshot, Environment);
		            mainContext.Snapshots.Add(entity);

		            return entity;
		        });
		    }

            public ISnapshotPriceEntity CreateSnapshotPrice(ISnapshotPriceParameters recordParameters, 
                ISnapshotEntity snapshot)
		    {
		        return ExecuteMainContext(mainContext =>
		        {
                    // The snapshot goes through CheckAndGetAttached before the price entity is
                    // built on it.
                    var priceSnapshot = new SnapshotPriceEntity(recordParameters, mainContext.CheckAndGetAttached(snapshot));
		            mainContext.SnapshotPrices.Add(priceSnapshot);

		            return priceSnapshot;
		        });
		    }

		    public IWebPriceEntity CreateOrUpdateWebPrice(IWebPriceParameters webPrice)
		    {
		        var priceKey = new WebPriceKey(webPrice);

		        WebPriceEntity existing = SearchOnAddUseCacheSettings.Instrument || _batchMode || WebPriceAccessor.IsDataLoaded()
		            ? WebPriceAccessor.FindByKeyImpl(priceKey, _batchMode)
                    : WebPriceAccessor.FirstOrDefault(WebPriceEntity.TransformKeyToExpression(priceKey));
		        if (existing != null)
		        {
		            // Checks ShopId and Sku. For example, if the lookup returns a record with Sku
		            // 100 while the parameters carry 101, CheckProperty throws and nothing is
		            // updated.
		            StartEqualityCheck(existing)
		                .CheckProperty(existing.ShopId, webPrice.ShopId, "ShopId")
		                .CheckProperty(existing.Sku, webPrice.Sku, "Sku");

		            return ExecuteMainContext(mainContext =>
		            {
		                mainContext.CheckAndGetAttached(existing);
		                existing.Assign(webPrice, Environment);

		                return existing;
		            });
		        }

		        return ExecuteMainContext(mainContext =>
		        {
		            existing = new WebPriceEntity(webPrice, Environment);
		            mainContext.WebPrices.Add(existing);

		            return existing;
		        });
		    }

		    public IProductPriceEntity CreateOrUpdateProductPrice(IProductPriceParameters productPrice)
		    {
		        // Follows the same pattern as CreateOrUpdateWebPrice with ProductPriceKey. The
		        // lookup and the checks run outside Execute; only the change itself goes through
		        // the bag.
		        var priceKey = new ProductPriceKey(productPrice);

		        ProductPriceEntity existing = SearchOnAddUseCacheSettings.Instrument || _batchMode || ProductPriceAccessor.IsDataLoaded()
		            ? ProductPriceAccessor.FindByKeyImpl(priceKey, _batchMode)
                    : ProductPriceAccessor.FirstOrDefault(ProductPriceEntity.TransformKeyToExpression(priceKey));
		        if (existing != null)
		        {
		            StartEqualityCheck(existing)
		                .CheckProperty(existing.ShopId, productPrice.ShopId, "ShopId")
		                .CheckProperty(existing.Sku, productPrice.Sku, "Sku");

		            return ExecuteMainContext(mainContext =>
		            {
		                mainContext.CheckAndGetAttached(existing);
		                existing.Assign(productPrice, Environment);

		                return existing;
		            });
		        }
		        
                return ExecuteMainContext(mainContext =>
		        {
		            existing = new ProductPriceEntity(productPrice, Environment);
		            mainContext.ProductPrices.Add(existing);

		            return existing;
		        });
		    }

            public IRateEntity CreateOrUpdateRate(IRateParameters rate)
            {
                // Rates follow the same find, check, then assign-or-add sequence, keyed by RateKey
                // and checked on ShopId and Sku.
                var rateKey = new RateKey(rate);

                RateEntity existing = SearchOnAddUseCacheSettings.Instrument || _batchMode || RateAccessor.IsDataLoaded()
                    ? RateAccessor.FindByKeyImpl(rateKey, _batchMode)
		            : RateAccessor.FirstOrDefault(RateEntity.TransformKeyToExpression(rateKey));
                if (existing != null)
                {
                    StartEqualityCheck(existing)
                        .CheckProperty(existing.ShopId, rate.ShopId, "ShopId")
                        .CheckProperty(existing.Sku, rate.Sku, "Sku");

                    return ExecuteMainContext(mainContext =>
                    {
                        mainContext.CheckAndGetAttached(existing);
                        existing.Assign(rate, Environment);

                        return existing;
                    });
                }
                
                return ExecuteMainContext(mainContext =>
                {
                    existing = new RateEntity(rate, Environment);
                    mainContext.Rates.Add(existing);

                    return existing;
                });
            }

            public IReviewEntity CreateReview(IReviewParameters recordParameters)
		    {
		        // Reviews have no key lookup, so each call adds a new record.
		        return ExecuteMainContext(mainContext =>
		        {
		            var priceSnapshot = new ReviewEntity(recordParameters, Environment);
		            mainContext.Reviews.Add(priceSnapshot);

		            return priceSnapshot;
		        });
		    }

		    /// <summary>
		    /// Replaces the whole review set of one shop: every stored review with that ShopId is
		    /// marked for removal and the given ones are added. An empty sequence therefore removes
		    /// all reviews of the shop.
		    /// </summary>
		    public IReviewEntity[] AssignReviews(string shopId, IEnumerable<IReviewParameters> recordParameters)
		    {
		        return ExecuteMainContext(mainContext =>
		        {
                    // ToArray runs the shop check for every item before RemoveRange, so one review
                    // from another shop throws and leaves the context unchanged.
                    var reviews = recordParameters.Select(x =>
		            {
		                if (x.ShopId != shopId)
		                    throw new ArgumentException("Все отзывы должны относится к указанному магазину");

		                return new ReviewEntity(x, Environment);
		            }).ToArray();

		            // The deletions and the inserts are both sent by the next SaveChanges call.
		            mainContext.Reviews.RemoveRange(mainContext.Reviews.Where(x => x.ShopId == shopId));
		            mainContext.Reviews.AddRange(reviews);

		            // Returns the new entities typed as IReviewEntity.
		            return BaseTypeCast<IReviewEntity>.Enumerate(reviews).ToArray();
		        });
		    }

		    public IWebPriceSnapshotEntity CreateWebPriceSnapshot(IWebPriceSnapshotParameters recordParameters)
            {
                // Like the other snapshot creators, this adds a new row on each call without a
                // lookup.
                return ExecuteMainContext(mainContext =>
		        {
		            var priceSnapshot = new WebPriceSnapshotEntity(recordParameters, Environment);
		            mainContext.WebPriceSnapshots.Add(priceSnapshot);

		            return priceSnapshot;
		        });
            }

		    public IOrderedProductEntity CreateOrUpdateOrderedProduct(IOrderedProductParameters orderedProduct)
		    {
		        var orderedProductKey = new OrderedProductKey(orderedProduct);

		        OrderedProductEntity existing = SearchOnAddUseCacheSettings.Instrument || _batchMode || OrderedProductAccessor.IsDataLoaded()
		            ? OrderedProductAccessor.FindByKeyImpl(orderedProductKey, _batchMode)
                    : OrderedProductAccessor.FirstOrDefault(OrderedProductEntity.TransformKeyToExpression(orderedProductKey));
		        if (existing != null)
		        {
		            // Ordered products are also checked on OrderId, so a record found by key but
		            // carrying a different OrderId throws.
		            StartEqualityCheck(existing)
		                .CheckProperty(existing.ShopId, orderedProduct.ShopId, "ShopId")
		                .CheckProperty(existing.Sku, orderedProduct.Sku, "Sku")
		                .CheckProperty(existing.OrderId, orderedProduct.OrderId, "OrderId");

		            return ExecuteMainContext(mainContext =>
		            {
		                mainContext.CheckAndGetAttached(existing);
		                existing.Assign(orderedProduct, Environment);

		                return existing;
		            });
		        }
		        
                return ExecuteMainContext(mainContext =>
		        {
		            existing = new OrderedProductEntity(orderedProduct, Environment);
		            mainContext.OrderedProducts.Add(existing);

		            return existing;
		        });
		    }

		    public IProductPriceSnapshotEntity CreateProductPriceSnapshot(IProductPriceSnapshotParameters recordParameters)
		    {
		        // No lookup happens here; each call adds a new product price snapshot.
		        return ExecuteMainContext(mainContext =>
		        {
		            var priceSnapshot = new ProductPriceSnapshotEntity(recordParameters, Environment);
		            mainContext.ProductPriceSnapshots.Add(priceSnapshot);

		            return priceSnapshot;
		        });
		    }

		    public IMinRetailPriceViolationEntity CreateMinRetailPriceViolation(IMinRetailPriceViolationParameters minRetailPriceViolation)
		    {
		        // No key lookup runs, so each call adds a new violation; the entity constructor
		        // takes only the parameters, without Environment.
		        return ExecuteMainContext(mainContext =>
		        {
		            var violation = new MinRetailPriceViolationEntity(minRetailPriceViolation);
		            mainContext.MinRetailPriceViolations.Add(violation);

		            return violation;
		        });
		    }

		    /// <summary>
		    /// Caches are cleared only when SaveChanges reports written rows or fails, so a save with
		    /// no changes keeps cached data for later sessions. Records added in this session stay out
		    /// of the caches until this runs. A failed save drops this session's changes from the
		    /// context, so later sessions are not refused for them again.
		    /// </summary>
		    public void ApplyChanges()
		    {
                ExecuteMainContext(mainContext =>
		        {
		            try
		            {
		                // SaveChanges returns the number of rows written, and zero leaves the
		                // caches as they are.
		                if (mainContext.SaveChanges() > 0)
		                    Owner.ResetCache();
		            }
		            catch
		            {
		                // ChangeTracker.Clear detaches every tracked entity in the shared context,
		                // including unsaved ones from earlier write sessions. The bare throw then
		                // rethrows the original exception with its stack trace.
		                mainContext.ChangeTracker.Clear();
		                Owner.ResetCache();
		                throw;
		            }
		        });
		    }

            /// <summary>
            /// A one-way switch: nothing resets _batchMode, so it stays on for the rest of the
            /// session.
            /// </summary>
            public void EnableBatchMode()
			{
				_batchMode = true;
			}

		    /// <summary>
		    /// Compares identifying properties of a found entity with the incoming values and
		    /// throws on the first difference; each call returns this so checks can be chained.
		    /// </summary>
		    private sealed class PropertyEqualityChecker<T>
		        where T : IIdentifiedEntity
		    {
		        private readonly T _object;

		        public PropertyEqualityChecker(T o)
		        {
		            _object = o;
		        }

		        public PropertyEqualityChecker<T> CheckProperty<TProp>(TProp oldValue, TProp newValue, string propertyName)
		        {
		            // Two nulls pass, one null throws, and otherwise Equals decides. For example,
		            // old "A" against new "A" passes, old "A" against new "a" throws because
		            // string equality is case-sensitive, and old 5 against new 5 passes.
		            if ((oldValue == null && newValue != null) || (oldValue != null && newValue == null) 
                        || (oldValue != null && !oldValue.Equals(newValue)))
		            {
		                // The exception carries the entity, the property name and both values.
		                throw new EntityPropertyMismatchException(_object, propertyName, oldValue, newValue);
		            }

		            return this;
		        }
		    }
		}

        /// <summary>
        /// Fixes the context type to MainDbContext for the nested non-keyed caches and adds nothing
        /// else.
        /// </summary>
        private abstract class DataCache<TDeclaration, TImplementation> : DataCenter.DataCache<MainDbContext, TDeclaration, TImplementation>
		    where TDeclaration : IIdentifiedEntity
		    where TImplementation : class, TDeclaration
		{
		    protected DataCache(DbContextBag<MainDbContext> mainContextBag, 
                Func<MainDbContext, IQueryable<TImplementation>> dbQueryFunc) 
                : base(mainContextBag, dbQueryFunc)
		    {
		    }
		}

		/// <summary>
		/// Keyed variant, used by the caches that the CreateOrUpdate methods search with
		/// FindByKeyImpl and IsDataLoaded.
		/// </summary>
		private abstract class KeyedDataCache<TDeclaration, TImplementation, TKey> 
            : DataCenter.KeyedDataCache<MainDbContext, TDeclaration, TImplementation, TKey>
			where TDeclaration : IIdentifiedEntity, IKeyedEntity<TKey>
			where TImplementation : class, TDeclaration, IKeyedEntity<TKey>
            where TKey : IEntityKey
		{
			protected KeyedDataCache(DbContextBag<MainDbContext> mainContextBag, 
                Func<MainDbContext, IQueryable<TImplementation>> dbQueryFunc) 
                : base(mainContextBag, dbQueryFunc)
			{
			}
		}

		private sealed class ProductDataCache 
            : KeyedDataCache<IProductEntity, ProductEntity, ProductKey>
		{
			public ProductDataCache(DbContextBag<MainDbContext> mainContextBag, 
                Func<MainDbContext, IQueryable<ProductEntity>> dbQueryFunc)
                : base(mainContextBag, dbQueryFunc)
			{
			}

			/// <summary>
			/// This PostProcess and those of most caches below return the query unchanged; only
			/// SupplierProductSnapshotDataCache alters it.
			/// </summary>
			protected override IQueryable<ProductEntity> PostProcess(IQueryable<ProductEntity> source)
			{
			    return source;
			}
		}

		private sealed class SupplierProductDataCache
		    : KeyedDataCache<ISupplierProductEntity, SupplierProductEntity, SupplierProductKey>
		{
		    public SupplierProductDataCache(DbContextBag<MainDbContext> mainContextBag, 
                Func<MainDbContext, IQueryable<SupplierProductEntity>> dbQueryFunc)
                : base(mainContextBag, dbQueryFunc)
		    {
		    }

		    protected override IQueryable<SupplierProductEntity> PostProcess(IQueryable<SupplierProductEntity> source)
			{
			    return source;
			}
		}

		private sealed class SupplierProductSnapshotDataCache
            : DataCache<ISupplierProductSnapshotEntity, SupplierProductSnapshotEntity>
		{
            public SupplierProductSnapshotDataCache(DbContextBag<MainDbContext> mainContextBag, 
                Func<MainDbContext, IQueryable<SupplierProductSnapshotEntity>> dbQueryFunc)
                : base(mainContextBag, dbQueryFunc)
            {
            }

            protected override IQueryable<SupplierProductSnapshotEntity> PostProcess(IQueryable<SupplierProductSnapshotEntity> source)
			{
			    // Include makes EF Core load each snapshot's SupplierProduct in the same query, so
			    // the navigation is filled without a separate lookup.
			    return source.Include(x => x.SupplierProduct);
			}
		}

        private sealed class SnapshotDataCache : DataCache<ISnapshotEntity, SnapshotEntity>
		{
            public SnapshotDataCache(DbContextBag<MainDbContext> mainContextBag, 
                Func<MainDbContext, IQueryable<SnapshotEntity>> dbQueryFunc)
                : base(mainContextBag, dbQueryFunc)
            {
            }

            protected override IQueryable<SnapshotEntity> PostProcess(IQueryable<SnapshotEntity> source)
			{
			    return source;
			}
		}

		private sealed class WebPriceDataCache : 
            KeyedDataCache<IWebPriceEntity, WebPriceEntity, WebPriceKey>
		{
            public WebPriceDataCache(DbContextBag<MainDbContext> mainContextBag, 
                Func<MainDbContext, IQueryable<WebPriceEntity>> dbQueryFunc)
                : base(mainContextBag, dbQueryFunc)
            {
            }

            protected override IQueryable<WebPriceEntity> PostProcess(IQueryable<WebPriceEntity> source)
			{
			    return source;
			}
		}

		private sealed class ProductPriceDataCache 
            : KeyedDataCache<IProductPriceEntity, ProductPriceEntity, ProductPriceKey>
		{
            public ProductPriceDataCache(DbContextBag<MainDbContext> mainContextBag, 
                Func<MainDbContext, IQueryable<ProductPriceEntity>> dbQueryFunc)
                : base(mainContextBag, dbQueryFunc)
            {
            }

            protected override IQueryable<ProductPriceEntity> PostProcess(IQueryable<ProductPriceEntity> source)
			{
			    return source;
			}
		}

        private sealed class RateDataCache
            : KeyedDataCache<IRateEntity, RateEntity, RateKey>
        {
            public RateDataCache(DbContextBag<MainDbContext> mainContextBag,
                Func<MainDbContext, IQueryable<RateEntity>> dbQueryFunc)
                : base(mainContextBag, dbQueryFunc)
            {
            }

            protected override IQueryable<RateEntity> PostProcess(IQueryable<RateEntity> source)
            {
                return source;
            }
        }

		private sealed class ReviewDataCache 
            : DataCache<IReviewEntity, ReviewEntity>
		{
            public ReviewDataCache(DbContextBag<MainDbContext> mainContextBag, 
                Func<MainDbContext, IQueryable<ReviewEntity>> dbQueryFunc)
                : base(mainContextBag, dbQueryFunc)
            {
            }

            protected override IQueryable<ReviewEntity> PostProcess(IQueryable<ReviewEntity> source)
			{
			    return source;
			}
		}

        private sealed class OrderedProductDataCache
            : KeyedDataCache<IOrderedProductEntity, OrderedProductEntity, OrderedProductKey>
        {
            public OrderedProductDataCache(DbContextBag<MainDbContext> mainContextBag,
                Func<MainDbContext, IQueryable<OrderedProductEntity>> dbQueryFunc)
                : base(mainContextBag, dbQueryFunc)
            {
            }

            protected override IQueryable<OrderedProductEntity> PostProcess(
                IQueryable<OrderedProductEntity> source)
            {
                return source;
            }
        }

        private sealed class MinRetailPriceViolationDataCache
            : KeyedDataCache<IMinRetailPriceViolationEntity, MinRetailPriceViolationEntity, MinRetailPriceViolationKey>
        {
            public MinRetailPriceViolationDataCache(DbContextBag<MainDbContext> mainContextBag,
                Func<MainDbContext, IQueryable<MinRetailPriceViolationEntity>> dbQueryFunc)
                : base(mainContextBag, dbQueryFunc)
            {
            }

            protected override IQueryable<MinRetailPriceViolationEntity> PostProcess(
                IQueryable<MinRetailPriceViolationEntity> source)
            {
                return source;
            }
        }

        /// <summary>
        /// Instrument returns the constant false, so in each CreateOrUpdate method the choice
        /// between a cache lookup and a direct query depends only on _batchMode and IsDataLoaded.
        /// </summary>
        private static class SearchOnAddUseCacheSettings
		{
		    public static bool Sector { get { return true; } }
			public static bool Company { get { return true; } }
			public static bool Instrument { get { return false; } }
		}
	}
}
