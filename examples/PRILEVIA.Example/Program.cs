/*
 * Example host run: builds an ExampleCore over the folder given as the only argument, logs a start
 * line and bumps a persisted run counter in settings storage. It then writes one product, price
 * and review in a write session and lists all products, prices and reviews through a read session.
 * The core is disposed when its using block ends, after the counter is printed; a wrong argument
 * count prints usage and returns exit code 1.
 */
using PRILEVIA.Define.Domain.Entities.Database;
using PRILEVIA.Define.Services.Services.DataManagement;
using PRILEVIA.Define.Services.Services.Logging;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.Define.Services.Services.SettingsStorage;
using PRILEVIA.Example;

if (args.Length != 1)
{
    Console.Error.WriteLine("Usage: PRILEVIA.Example <folder>");
    return 1;
}

const string shopId = "shop-1";

using (var core = new ExampleCore(new ExampleContext(args[0])))
{
    var resolver = core.RootTypeResolver;
    resolver.Resolve<ILogService>().ForContext("default").Info("Example run started");

    var settings = resolver.Resolve<ISettingsStorage>();
    // A missing setting, or a stored value that is not an int, counts as 0, so the first run
    // stores 1 and prints "Run count: 1".
    int runCount = settings.GetValue("RunCount", typeof(int), out var stored) && stored is int count ? count : 0;
    settings.SetValue("RunCount", runCount + 1);

    var dataManager = resolver.Resolve<IDataManager>();
    using (var session = dataManager.CreateWriteSession())
    {
        session.CreateOrUpdateProduct(new ProductParameters(shopId, "offer-1", ProductTags.None, 90.0));
        session.CreateOrUpdateProductPrice(new ProductPriceParameters(shopId, 1001, "offer-1", 100.0, 95.0, 97.5, 5.0));
        session.AssignReviews(shopId, new[] { new ReviewParameters(shopId, 1001, 5, new DateTime(2026, 12, 1)) });
        session.ApplyChanges();
    }

    // false asks for a session that reads the current rows rather than a cached view.
    using (var session = dataManager.CreateReadSession(false))
    {
        foreach (var product in session.Products.All)
            Console.WriteLine($"Product {product.ShopId}/{product.OfferId}: min marketing price {product.MinMarketingPrice}");
        foreach (var price in session.ProductPrices.All)
            Console.WriteLine($"Price {price.ShopId}/{price.Sku} ({price.OfferId}): {price.Price}");
        foreach (var review in session.Reviews.All)
            Console.WriteLine($"Review {review.ShopId}/{review.Sku}: {review.Rate} on {review.DateTime:yyyy-MM-dd}");
    }

    Console.WriteLine($"Run count: {runCount + 1}");
}

return 0;
