/*
 * Tests of the data manager resolved from ExampleCore, each on a fresh folder whose rows persist
 * across cores opened over it. Write opens a write session, lets the test fill it and applies the
 * changes; reads go through read sessions, true giving a cached view and false the current rows.
 * They cover update in place by key, snapshots of supplier products, date, SKU and offer filters
 * on create-only records, refusal of foreign entities and of another shop's reviews, recovery
 * after a failed save, batch mode and raw SQL.
 */
using PRILEVIA.Define.Domain.Data;
using PRILEVIA.Define.Domain.Entities;
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.DataManagement;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.Example;
using PRILEVIA.Services.DataManagement.DbContext;
using PRILEVIA.Services.DataManagement.Objects;

namespace PRILEVIA.Tests;

public class DataManagerTests
{
    private const string Shop = "shop-1";

    private static IDataManager DataManagerOf(ExampleCore core) => core.RootTypeResolver.Resolve<IDataManager>();

    /// <summary>
    /// If write or ApplyChanges throws, the using still disposes the session and the exception
    /// reaches the caller, which the refused-save test relies on.
    /// </summary>
    private static void Write(ExampleCore core, Action<IDataWriteSession> write)
    {
        using var session = DataManagerOf(core).CreateWriteSession();
        write(session);
        session.ApplyChanges();
    }

    /// <summary>
    /// Every call uses the same keys and changes only other fields, so a second call must update
    /// each row in place rather than add one.
    /// </summary>
    private static void WriteKeyedRecords(IDataWriteSession session, string version, double price)
    {
        session.CreateOrUpdateSupplierProduct(new SupplierProductEntity { Supplier = Supplier.Default, OfferId = "sp-1", Name = version, Model = "model", PurchasePrice = price });
        session.CreateOrUpdateProduct(new ProductEntity { ShopId = Shop, OfferId = "offer-1", MinMarketingPrice = price });
        session.CreateOrUpdateWebPrice(new WebPriceEntity { ShopId = Shop, Sku = 1, OfferId = version, Price = price });
        session.CreateOrUpdateProductPrice(new ProductPriceEntity { ShopId = Shop, Sku = 1, OfferId = version, Price = price });
        session.CreateOrUpdateRate(new RateEntity { ShopId = Shop, Sku = 1, AverageRate = price, RateCount = 2 });
        session.CreateOrUpdateOrderedProduct(new OrderedProductEntity { ShopId = Shop, Sku = 1, OrderId = 7, OfferId = version, Price = price });
    }

    [Fact]
    public void KeyedRecordsAreCreatedThenUpdatedInPlaceByKey()
    {
        using var folder = new TestFolder();
        using (var core = new ExampleCore(folder.CreateContext()))
        {
            // Two applied sessions in one core: v1 at price 10, then v2 at price 20 over the same
            // keys.
            Write(core, session => WriteKeyedRecords(session, "v1", 10));
            Write(core, session => WriteKeyedRecords(session, "v2", 20));
        }

        // The first core is disposed before a second one opens the same folder, so these reads
        // come from disk.
        using var next = new ExampleCore(folder.CreateContext());
        using var read = DataManagerOf(next).CreateReadSession(true);
        var supplierProduct = Assert.Single(read.SupplierProducts.All);
        Assert.Equal(("v2", 20.0), (supplierProduct.Name, supplierProduct.PurchasePrice));
        // Both writes left a snapshot of the supplier product, so its snapshots hold v1 and v2
        // while the row holds only v2; Order makes the check independent of storage order.
        Assert.Equal(new[] { "v1", "v2" }, read.GetSupplierProductSnapshots(supplierProduct).Select(x => x.Name).Order());
        // The predicate overload filters the snapshots; only v2 has purchase price 20.
        Assert.Equal("v2", Assert.Single(read.GetSupplierProductSnapshots(supplierProduct, x => x.PurchasePrice == 20)).Name);
        Assert.Equal(20, Assert.Single(read.Products.All).MinMarketingPrice);
        Assert.Equal(("v2", 20.0), Only(read.WebPrices, x => (x.OfferId, x.Price)));
        Assert.Equal(("v2", 20.0), Only(read.ProductPrices, x => (x.OfferId, x.Price)));
        Assert.Equal(20, Only(read.Rates, x => x.AverageRate));
        Assert.Equal(("v2", 20.0), Only(read.OrderedProducts, x => (x.OfferId, x.Price)));

        // FindByKey returns the same object All enumerates, and null when no row has the key:
        // order 8 and shop-2 were never written.
        Assert.Same(supplierProduct, read.SupplierProducts.All.FindByKey(new SupplierProductKey(Supplier.Default, "sp-1")));
        Assert.NotNull(read.Products.All.FindByKey(new ProductKey(Shop, "offer-1")));
        Assert.NotNull(read.OrderedProducts.All.FindByKey(new OrderedProductKey(Shop, 1, 7)));
        Assert.Null(read.OrderedProducts.All.FindByKey(new OrderedProductKey(Shop, 1, 8)));
        Assert.Null(read.WebPrices.All.FindByKey(new WebPriceKey("shop-2", 1)));
    }

    /// <summary>
    /// The snapshots must include one from the first core and one written after the folder was
    /// reopened.
    /// </summary>
    [Fact]
    public void SnapshotsOfAProductWrittenAgainAfterARestartAreAllRead()
    {
        using var folder = new TestFolder();
        using (var core = new ExampleCore(folder.CreateContext()))
            Write(core, session => WriteKeyedRecords(session, "v1", 10));

        using var next = new ExampleCore(folder.CreateContext());
        ISupplierProductEntity? supplierProduct = null;
        // The entity returned by CreateOrUpdateSupplierProduct is captured to ask for its
        // snapshots below.
        Write(next, session => supplierProduct = session.CreateOrUpdateSupplierProduct(new SupplierProductEntity { Supplier = Supplier.Default, OfferId = "sp-1", Name = "v2", Model = "model" }));

        using var read = DataManagerOf(next).CreateReadSession(true);
        Assert.Equal(new[] { "v1", "v2" }, read.GetSupplierProductSnapshots(supplierProduct!).Select(x => x.Name).Order());
    }

    /// <summary>
    /// Asserts the set has exactly one row and projects it.
    /// </summary>
    private static TValue Only<T, TValue>(IDataSet<T> set, Func<T, TValue> value) => value(Assert.Single(set.All));

    [Fact]
    public void CreateOnlyRecordsAreAddedAndReadBackThroughTheirFilters()
    {
        using var folder = new TestFolder();
        // before and after bracket the write by a minute on each side, so date filters between
        // them match rows stamped during the run.
        var before = DateTime.Now.AddMinutes(-1);
        var snapshotTime = new DateTime(2026, 1, 2, 3, 4, 5);
        using (var core = new ExampleCore(folder.CreateContext()))
        {
            Write(core, session =>
            {
                // The returned snapshot is the parent of both snapshot prices.
                var snapshot = session.CreateSnapshot(new SnapshotEntity { ShopId = Shop, Creator = "test" });
                session.CreateSnapshotPrice(new SnapshotPriceEntity { OfferId = "a", Price = 1 }, snapshot);
                session.CreateSnapshotPrice(new SnapshotPriceEntity { OfferId = "b", Price = 2 }, snapshot);
                session.CreateReview(new ReviewEntity { ShopId = Shop, Sku = 1, Rate = 4 });
                session.CreateReview(new ReviewEntity { ShopId = Shop, Sku = 1, Rate = 5 });
                session.CreateWebPriceSnapshot(new WebPriceSnapshotEntity { ShopId = Shop, Sku = 1, OfferId = "a", Price = 1 });
                session.CreateWebPriceSnapshot(new WebPriceSnapshotEntity { ShopId = Shop, Sku = 2, OfferId = "b", Price = 2 });
                // A shop-2 row that the shop-filtered queries below must leave out.
                session.CreateWebPriceSnapshot(new WebPriceSnapshotEntity { ShopId = "shop-2", Sku = 1, OfferId = "a", Price = 3 });
                session.CreateProductPriceSnapshot(new ProductPriceSnapshotEntity { ShopId = Shop, Sku = 1, OfferId = "a", Price = 1 });
                session.CreateProductPriceSnapshot(new ProductPriceSnapshotEntity { ShopId = Shop, Sku = 2, OfferId = "b", Price = 2 });
                var supplierProduct = session.CreateOrUpdateSupplierProduct(new SupplierProductEntity { OfferId = "sp-1", Name = "current", Model = "model" });
                // A past snapshot with an explicit time, read back as its RecordUpdateDateTime.
                session.CreateSupplierProductSnapshot(new SupplierProductSnapshotEntity { Name = "past" }, supplierProduct, snapshotTime);
                session.CreateMinRetailPriceViolation(new MinRetailPriceViolationEntity { ShopId = Shop, Sku = 1, DateTime = snapshotTime });
                // Same shop and SKU a day apart: two distinct violation keys.
                session.CreateMinRetailPriceViolation(new MinRetailPriceViolationEntity { ShopId = Shop, Sku = 1, DateTime = snapshotTime.AddDays(1) });
            });
        }

        var after = DateTime.Now.AddMinutes(1);
        using var next = new ExampleCore(folder.CreateContext());
        using var read = DataManagerOf(next).CreateReadSession(true);
        var snapshot = Assert.Single(read.Snapshots.All);
        Assert.Equal((Shop, "test"), (snapshot.ShopId, snapshot.Creator));
        Assert.Equal(new[] { "a", "b" }, read.GetSnapshotPrices(snapshot).Select(x => x.OfferId).Order());
        Assert.Equal(2, Assert.Single(read.GetSnapshotPrices(snapshot, x => x.OfferId == "b")).Price);
        Assert.Equal(new[] { 4, 5 }, read.Reviews.All.Select(x => x.Rate).Order());

        // Arguments are shop, start, end and SKU; a null start returns both shop-1 rows and
        // excludes shop-2's.
        Assert.Equal(2, read.GetWebPriceSnapshots(Shop, null).Count);
        // Between before and after and limited to SKU 2, only the price-2 row remains.
        Assert.Equal(2, Assert.Single(read.GetWebPriceSnapshots(Shop, before, after, 2)).Price);
        // A start after all rows, or an end before all rows, yields nothing.
        Assert.Empty(read.GetWebPriceSnapshots(Shop, after));
        Assert.Empty(read.GetWebPriceSnapshots(Shop, null, before));
        // Product price snapshots take the same filters plus offerId, passed by name below.
        Assert.Equal(2, read.GetProductPriceSnapshots(Shop).Count);
        Assert.Equal("b", Assert.Single(read.GetProductPriceSnapshots(Shop, before, after, 2)).OfferId);
        Assert.Equal(1, Assert.Single(read.GetProductPriceSnapshots(Shop, offerId: "a")).Sku);
        Assert.Empty(read.GetProductPriceSnapshots(Shop, endDateTime: before));
        Assert.Empty(read.GetProductPriceSnapshots("shop-2"));

        var supplierProduct = Assert.Single(read.SupplierProducts.All);
        // The snapshots are "current", left by CreateOrUpdateSupplierProduct, and the explicit
        // "past" one.
        Assert.Equal(new[] { "current", "past" }, read.SupplierProductSnapshots.All.Select(x => x.Name).Order());
        var past = Assert.IsType<SupplierProductSnapshotEntity>(Assert.Single(read.GetSupplierProductSnapshots(supplierProduct, x => x.Name == "past")));
        Assert.Equal(snapshotTime, past.RecordUpdateDateTime);
        var violationKey = new MinRetailPriceViolationKey(Shop, 1, snapshotTime);
        // The key becomes an expression whose compiled Delegate matches rows by key; only the
        // violation at snapshotTime matches, not the one a day later.
        var matchesKey = MinRetailPriceViolationEntity.TransformKeyToExpression(violationKey).Delegate;
        Assert.Single(read.MinRetailPriceViolations.All.Cast<MinRetailPriceViolationEntity>(), x => matchesKey(x));
    }

    [Fact]
    public void EntityOfAnotherContextOrTypeIsRefused()
    {
        using var folder = new TestFolder();
        using var core = new ExampleCore(folder.CreateContext());
        using var session = DataManagerOf(core).CreateWriteSession();

        // A SnapshotEntity built directly and a ForeignSnapshot, neither produced by this data
        // manager, are both refused as parents with ArgumentException.
        Assert.Throws<ArgumentException>(() => session.CreateSnapshotPrice(new SnapshotPriceEntity(), new SnapshotEntity()));
        Assert.Throws<ArgumentException>(() => session.CreateSnapshotPrice(new SnapshotPriceEntity(), new ForeignSnapshot()));
    }

    [Fact]
    public void AssignReviewsReplacesTheShopsReviewsAndRefusesAnotherShops()
    {
        using var folder = new TestFolder();
        using var core = new ExampleCore(folder.CreateContext());
        Write(core, session =>
        {
            session.CreateReview(new ReviewEntity { ShopId = Shop, Sku = 1, Rate = 1 });
            session.CreateReview(new ReviewEntity { ShopId = Shop, Sku = 2, Rate = 2 });
            session.CreateReview(new ReviewEntity { ShopId = "shop-2", Sku = 1, Rate = 3 });
        });

        Write(core, session =>
        {
            // Shop-1's two reviews are replaced by the single rate-5 one, which is returned; a
            // review naming shop-2 is refused, and shop-2's stored review stays untouched.
            var assigned = session.AssignReviews(Shop, new[] { new ReviewEntity { ShopId = Shop, Sku = 3, Rate = 5 } });
            Assert.Equal(5, Assert.Single(assigned).Rate);
            Assert.Throws<ArgumentException>(() => session.AssignReviews(Shop, new[] { new ReviewEntity { ShopId = "shop-2", Sku = 1, Rate = 4 } }));
        });

        using var read = DataManagerOf(core).CreateReadSession(true);
        Assert.Equal(new[] { ("shop-1", 5), ("shop-2", 3) }, read.Reviews.All.Select(x => (x.ShopId, x.Rate)).Order());
    }

    [Fact]
    public void WritesAfterARefusedSaveAreStillApplied()
    {
        using var folder = new TestFolder();
        using var core = new ExampleCore(folder.CreateContext());
        var time = new DateTime(2026, 1, 2);
        // Two violations with the same shop, SKU and time share a key, so ApplyChanges throws
        // DbUpdateException.
        Assert.Throws<Microsoft.EntityFrameworkCore.DbUpdateException>(() => Write(core, session =>
        {
            session.CreateMinRetailPriceViolation(new MinRetailPriceViolationEntity { ShopId = Shop, Sku = 1, DateTime = time });
            session.CreateMinRetailPriceViolation(new MinRetailPriceViolationEntity { ShopId = Shop, Sku = 1, DateTime = time });
        }));

        // A later session in the same core must still apply, and the refused rows must not reach
        // the database.
        Write(core, session => session.CreateOrUpdateProduct(new ProductEntity { ShopId = Shop, OfferId = "offer-1" }));

        using var read = DataManagerOf(core).CreateReadSession(false);
        Assert.Equal("offer-1", Assert.Single(read.Products.All).OfferId);
        Assert.Empty(read.MinRetailPriceViolations.All);
    }

    [Fact]
    public void BatchModeFindsExistingRowsThroughTheIndex()
    {
        using var folder = new TestFolder();
        using var core = new ExampleCore(folder.CreateContext());
        Write(core, session => WriteKeyedRecords(session, "v1", 10));

        Write(core, session =>
        {
            // In batch mode the second write must still find the v1 rows by key and update them
            // instead of adding duplicates.
            session.EnableBatchMode();
            WriteKeyedRecords(session, "v2", 20);
        });

        using var read = DataManagerOf(core).CreateReadSession(true);
        Assert.Equal("v2", Assert.Single(read.SupplierProducts.All).Name);
        Assert.Equal(20, Assert.Single(read.Products.All).MinMarketingPrice);
        Assert.Equal("v2", Only(read.OrderedProducts, x => x.OfferId));
    }

    [Fact]
    public void ReadSessionWithoutCacheSeesRowsOfAnotherDataManager()
    {
        using var folder = new TestFolder();
        using var reader = new ExampleCore(folder.CreateContext());
        // A second core over the same folder; its log lines go to a discarding output instead of
        // files.
        using var writer = new ExampleCore(new ExampleContext(folder.Path), _ => { });
        using (var read = DataManagerOf(reader).CreateReadSession(true))
            Assert.Empty(read.Products.All);

        Write(writer, session => session.CreateOrUpdateProduct(new ProductEntity { ShopId = Shop, OfferId = "offer-1" }));

        // A cached session opened after the write still sees no products, while a session with
        // false sees the writer's row.
        using (var cached = DataManagerOf(reader).CreateReadSession(true))
            Assert.Empty(cached.Products.All);
        using (var fresh = DataManagerOf(reader).CreateReadSession(false))
            Assert.Equal("offer-1", Assert.Single(fresh.Products.All).OfferId);
    }

    [Fact]
    public void RawSqlRunsOnTheMainDatabase()
    {
        using var folder = new TestFolder();
        // The main database context is built straight from the application context, without a
        // core.
        using var context = new MainDbContext(folder.CreateContext());

        context.ExecuteCommand("CREATE TABLE Extra (Name TEXT)");
        // The test binds $name on the command before running it, and exactly one row is inserted.
        using (var insert = context.CreateCommand("INSERT INTO Extra (Name) VALUES ($name)"))
        {
            var parameter = insert.CreateParameter();
            parameter.ParameterName = "$name";
            parameter.Value = "row";
            insert.Parameters.Add(parameter);
            Assert.Equal(1, insert.ExecuteNonQuery());
        }

        using (var select = context.CreateCommand("SELECT Name FROM Extra"))
            Assert.Equal("row", select.ExecuteScalar());
        // Schema rows carry type and name columns; the tables include the new Extra table and the
        // context's own Product table.
        var tables = context.GetDbSchema().Rows.Cast<System.Data.DataRow>().Where(x => (string)x["type"] == "table").Select(x => (string)x["name"]).ToList();
        Assert.Contains("Extra", tables);
        Assert.Contains("Product", tables);
    }

    /// <summary>
    /// An ISnapshotEntity not created through the data manager, used to check that it is refused.
    /// </summary>
    private sealed class ForeignSnapshot : ISnapshotEntity
    {
        public EntityId Id { get; } = EntityId.New();

        public string ShopId => Shop;

        public string? Creator => null;
    }
}
