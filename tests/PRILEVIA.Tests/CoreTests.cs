/*
 * Tests of container setup: ExampleCore resolves the host's own services and disposes its
 * singletons, assembly-unit initializers register their types and record their assembly once, and
 * initializers that are instance methods or belong to non-static classes are refused. Auto-start
 * services run when the core is built, and a failing one is reported to UnhandledExceptionSink and
 * tied to the core that raised it. The nested classes are the initializers these tests pass in.
 */
using PRILEVIA.Core.Services;
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.DataManagement;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.Define.Services.Services.Logging;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.Define.Services.Services.SettingsStorage;
using PRILEVIA.Example;
using PRILEVIA.Services.DataManagement;

namespace PRILEVIA.Tests;

public class CoreTests
{
    [Fact]
    public void CoreBuildsResolvesTheCallersServicesAndDisposesItsSingletons()
    {
        using var folder = new TestFolder();
        var context = folder.CreateContext();
        var core = new ExampleCore(context);

        // The log service is resolved before Dispose so its instance can be checked afterwards;
        // after Dispose it reports IsDisposed and the root resolver refuses Resolve with
        // ObjectDisposedException.
        var logService = core.RootTypeResolver.Resolve<ILogService>();
        Assert.Same(context, core.RootTypeResolver.Resolve<IApplicationContext>());
        Assert.IsType<PRILEVIA.Core.Services.Environment>(core.RootTypeResolver.Resolve<IEnvironment>());
        core.Dispose();

        Assert.True(Assert.IsType<LogService>(logService).IsDisposed);
        Assert.Throws<ObjectDisposedException>(() => core.RootTypeResolver.Resolve<ILogService>());
    }

    [Fact]
    public void ModuleInitializerRegistersTheModuleAndItsAssemblyOnce()
    {
        using var folder = new TestFolder();
        using var core = ExtendedCore.Create(folder.CreateContext(), registrar =>
        {
            registrar.AddAssemblyUnitInitializer(SingletonInitializer.Add);
            registrar.AddAssemblyUnitInitializer(ScopedInitializer.Add);
        });

        var registered = core.RootTypeResolver.GetAllRegisteredTypes().ToList();
        Assert.Contains(typeof(ISettingsStorage), registered);
        Assert.Contains(typeof(IDataManager), registered);
        Assert.Contains(typeof(ISingletonService), registered);
        Assert.Contains(typeof(IScopedService), registered);
        // Two initializers from the same test assembly still add that assembly only once, after
        // the data-management module's assembly, so Assemblies holds exactly these two in this
        // order.
        Assert.Equal(new[] { typeof(Initializer).Assembly, typeof(CoreTests).Assembly }, core.Assemblies);
    }

    [Fact]
    public void InitializerThatIsNotStaticOrNotInAStaticClassIsRefusedAndRegistersNothing()
    {
        using var folder = new TestFolder();
        var refusals = new List<Exception>();

        using var core = ExtendedCore.Create(folder.CreateContext(), registrar =>
        {
            // Record.Exception captures each refusal inside the callback so the core still builds;
            // both must be InvalidOperationException, and neither initializer's types nor its
            // assembly may appear.
            refusals.Add(Record.Exception(() => registrar.AddAssemblyUnitInitializer(new InstanceInitializer().Add)));
            refusals.Add(Record.Exception(() => registrar.AddAssemblyUnitInitializer(StaticMethodOfInstanceClass.Add)));
        });

        Assert.All(refusals, x => Assert.IsType<InvalidOperationException>(x));
        Assert.Equal(2, refusals.Count);
        Assert.DoesNotContain(typeof(ISingletonService), core.RootTypeResolver.GetAllRegisteredTypes());
        Assert.DoesNotContain(typeof(IScopedService), core.RootTypeResolver.GetAllRegisteredTypes());
        Assert.DoesNotContain(typeof(CoreTests).Assembly, core.Assemblies);
    }

    [Fact]
    public void AutoStartServiceStartsWhenTheCoreIsBuilt()
    {
        using var folder = new TestFolder();
        var context = folder.CreateContext();
        // Started is static, so it is cleared first to drop entries left by earlier tests in the
        // same process.
        AutoStartedService.Started.Clear();

        using var core = ExtendedCore.Create(context, registrar => registrar.RegisterSingleton<IAutoStartService, AutoStartedService>());

        // A single entry equal to the context shows that one instance was built, through the
        // constructor taking IApplicationContext rather than the parameterless one.
        Assert.Same(context, Assert.Single(AutoStartedService.Started));
    }

    [Fact]
    public void FailingAutoStartServiceReachesTheSinkAttachedToItsCore()
    {
        using var folder = new TestFolder();
        using var otherFolder = new TestFolder();
        var received = new List<ExceptionEventArgs>();
        // The sink's event is static and shared by all cores, so the handler is removed in finally
        // to stop it collecting reports from later tests.
        EventHandler<ExceptionEventArgs> handler = (_, args) => received.Add(args);
        UnhandledExceptionSink.ExceptionRegistered += handler;
        try
        {
            using var core = ExtendedCore.Create(folder.CreateContext(), registrar => registrar.RegisterSingleton<IFailingAutoStartService, FailingAutoStartService>());
            // A second core, built after the failing one, is the one the report must not be
            // attached to.
            using var otherCore = new ExampleCore(otherFolder.CreateContext());

            var args = Assert.Single(received);
            // The service's own message is in InnerException: the reported exception wraps the one
            // it threw.
            Assert.Equal("cannot start", args.Exception.InnerException?.Message);
            Assert.True(core.IsAttachedException(args));
            Assert.False(otherCore.IsAttachedException(args));
        }
        finally
        {
            UnhandledExceptionSink.ExceptionRegistered -= handler;
        }
    }

    private static class SingletonInitializer
    {
        public static void Add(ITypeRegistrar registrar)
        {
            registrar.RegisterSingleton<ISingletonService, Service>();
        }
    }

    private static class ScopedInitializer
    {
        public static void Add(ITypeRegistrar registrar)
        {
            registrar.RegisterScoped<IScopedService, Service>();
        }
    }

    /// <summary>
    /// Instance method: a refusal case for AddAssemblyUnitInitializer.
    /// </summary>
    private sealed class InstanceInitializer
    {
        public void Add(ITypeRegistrar registrar)
        {
            registrar.RegisterSingleton<ISingletonService, Service>();
        }
    }

    /// <summary>
    /// Static method, but of a non-static class: also refused.
    /// </summary>
    private sealed class StaticMethodOfInstanceClass
    {
        public static void Add(ITypeRegistrar registrar)
        {
            registrar.RegisterScoped<IScopedService, Service>();
        }
    }
}
