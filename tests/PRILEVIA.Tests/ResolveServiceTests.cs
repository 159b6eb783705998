/*
 * Tests ResolveService directly, without a core: types are registered with a lifetime, Initialize
 * closes registration and opens resolution, CreateScopes gives child resolvers, and Dispose ends
 * all use. The tests cover how each lifetime shares instances across calls and scopes, which
 * registrations are refused, the order of register, initialize, resolve and dispose, auto-start
 * with and without a failure handler, and the typed registrar helpers of BaseCore.
 */
using PRILEVIA.Core;
using PRILEVIA.Core.Services;
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.Example;

namespace PRILEVIA.Tests;

public class ResolveServiceTests
{
    /// <summary>
    /// How the theory registers the service: by implementation type, by factory, or as its own
    /// implementation type.
    /// </summary>
    public enum Form
    {
        Type,
        Factory,
        Self,
    }

    [Theory]
    [InlineData(LifeTimeMode.PerObject, Form.Type)]
    [InlineData(LifeTimeMode.PerObject, Form.Factory)]
    [InlineData(LifeTimeMode.PerObject, Form.Self)]
    [InlineData(LifeTimeMode.SingleInstance, Form.Type)]
    [InlineData(LifeTimeMode.SingleInstance, Form.Factory)]
    [InlineData(LifeTimeMode.SingleInstance, Form.Self)]
    [InlineData(LifeTimeMode.SinglePerResolutionScope, Form.Type)]
    [InlineData(LifeTimeMode.SinglePerResolutionScope, Form.Factory)]
    [InlineData(LifeTimeMode.SinglePerResolutionScope, Form.Self)]
    public void EachLifetimeAndFormGivesItsInstances(LifeTimeMode mode, Form form)
    {
        using var resolveService = new ResolveService();
        // Self registers Service under itself; the other forms register it under
        // ITransientService.
        Type serviceType = form == Form.Self ? typeof(Service) : typeof(ITransientService);
        if (form == Form.Type)
            resolveService.RegisterType(serviceType, typeof(Service), mode);
        else if (form == Form.Factory)
            resolveService.RegisterType(serviceType, mode, _ => new Service());
        else
            resolveService.RegisterType(serviceType, mode);
        // Scopes and resolution need Initialize first; registering after it throws.
        resolveService.Initialize(null, false);

        using var scope1 = resolveService.CreateScopes();
        using var scope2 = resolveService.CreateScopes();
        object first = scope1.TypeResolver.Resolve(serviceType);
        object sameScope = scope1.TypeResolver.Resolve(serviceType);
        object otherScope = scope2.TypeResolver.Resolve(serviceType);

        Assert.IsType<Service>(first);
        // PerObject gives a new object on each resolve; SingleInstance and
        // SinglePerResolutionScope repeat the same one within scope1.
        Assert.Equal(mode != LifeTimeMode.PerObject, ReferenceEquals(first, sameScope));
        // Across scopes only SingleInstance shares: scope2 gets its own per-scope instance, and
        // PerObject a new one.
        Assert.Equal(mode == LifeTimeMode.SingleInstance, ReferenceEquals(first, otherScope));
    }

    [Fact]
    public void SecondRegistrationIsRefusedUnlessTheTypeSupportsMultipleResolve()
    {
        using var resolveService = new ResolveService();
        resolveService.RegisterType(typeof(ISingletonService), typeof(Service), LifeTimeMode.SingleInstance);
        // A second registration of the same service type throws even in another form; IPlugin
        // below is accepted twice because it supports multiple resolve.
        Assert.Throws<InvalidOperationException>(() => resolveService.RegisterType(typeof(ISingletonService), LifeTimeMode.SingleInstance, _ => new Service()));

        resolveService.RegisterType(typeof(IPlugin), typeof(PluginA), LifeTimeMode.SingleInstance);
        resolveService.RegisterType(typeof(IPlugin), typeof(PluginB), LifeTimeMode.PerObject);
        resolveService.Initialize(null, false);

        // ResolveAll returns the registrations in the order they were made, each with its own
        // lifetime.
        Assert.Equal(new[] { typeof(PluginA), typeof(PluginB) }, resolveService.ResolveAll<IPlugin>().Select(x => x.GetType()));
        // With two registrations a single Resolve fails, and an unregistered type such as
        // IScopedService fails with the same exception.
        Assert.Throws<TypeResolverFailedToResolveTypeException>(() => resolveService.Resolve(typeof(IPlugin)));
        Assert.Throws<TypeResolverFailedToResolveTypeException>(() => resolveService.Resolve(typeof(IScopedService)));
        // Resolving IRootTypeResolver gives the service itself although it was never registered.
        Assert.Same(resolveService, resolveService.Resolve<IRootTypeResolver>());
    }

    [Fact]
    public void TransientWithAutoStartInterfaceIsRefused()
    {
        using var resolveService = new ResolveService();

        // A PerObject registration of an auto-start type is refused in all three registration
        // forms, whether the class or its interface is the service type.
        Assert.Throws<InvalidOperationException>(() => resolveService.RegisterType(typeof(AutoStartedService), LifeTimeMode.PerObject));
        Assert.Throws<InvalidOperationException>(() => resolveService.RegisterType(typeof(AutoStartedService), typeof(AutoStartedService), LifeTimeMode.PerObject));
        Assert.Throws<InvalidOperationException>(() => resolveService.RegisterType(typeof(AutoStartedService), LifeTimeMode.PerObject, _ => new AutoStartedService()));
        Assert.Throws<InvalidOperationException>(() => resolveService.RegisterType(typeof(IAutoStartService), typeof(AutoStartedService), LifeTimeMode.PerObject));
        Assert.Throws<InvalidOperationException>(() => resolveService.RegisterType(typeof(IAutoStartService), LifeTimeMode.PerObject, _ => new AutoStartedService()));
        // A refused registration leaves nothing behind in the registered types.
        Assert.DoesNotContain(typeof(IAutoStartService), resolveService.GetAllRegisteredTypes());
        Assert.DoesNotContain(typeof(AutoStartedService), resolveService.GetAllRegisteredTypes());
    }

    [Fact]
    public void RegistrationAfterBuildResolutionBeforeBuildAndAnythingAfterDisposeAreRefused()
    {
        var resolveService = new ResolveService();
        // Before Initialize these calls throw InvalidOperationException; after Dispose the calls
        // below throw ObjectDisposedException instead.
        Assert.Throws<InvalidOperationException>(() => resolveService.Resolve(typeof(IRootTypeResolver)));
        Assert.Throws<InvalidOperationException>(() => resolveService.CreateScopes());

        resolveService.Initialize(null, false);
        Assert.Throws<InvalidOperationException>(() => resolveService.RegisterType(typeof(ISingletonService), typeof(Service), LifeTimeMode.SingleInstance));
        // Initialize is allowed only once.
        Assert.Throws<InvalidOperationException>(() => resolveService.Initialize(null, false));

        resolveService.Dispose();
        Assert.Throws<ObjectDisposedException>(() => resolveService.RegisterType(typeof(IScopedService), LifeTimeMode.SinglePerResolutionScope));
        Assert.Throws<ObjectDisposedException>(() => resolveService.Resolve(typeof(IRootTypeResolver)));
        Assert.Throws<ObjectDisposedException>(() => resolveService.ResolveAll<IPlugin>());
        Assert.Throws<ObjectDisposedException>(() => resolveService.CreateScopes());
    }

    [Fact]
    public void ScopeHasLevelOneAndKnowsItsOwnInstances()
    {
        using var resolveService = new ResolveService();
        resolveService.RegisterType(typeof(IScopedService), typeof(Service), LifeTimeMode.SinglePerResolutionScope);
        resolveService.Initialize(null, false);

        using var scope1 = resolveService.CreateScopes();
        using var scope2 = resolveService.CreateScopes();
        var mine = (IScopedService)scope1.TypeResolver.Resolve(typeof(IScopedService));
        var other = scope2.TypeResolver.Resolve<IScopedService>();

        // A scope made from the root is one level deep.
        Assert.Equal(1, scope1.TypeResolver.Level);
        Assert.NotSame(mine, other);
        // Contains reports only instances made by that scope, not those of a sibling scope.
        Assert.True(scope1.TypeResolver.Contains(mine));
        Assert.False(scope1.TypeResolver.Contains(other));
        Assert.True(scope2.TypeResolver.Contains(other));
    }

    [Fact]
    public void AutoStartWithHandlerReportsFailuresAndStartsTheRestWithoutOneRethrows()
    {
        using var resolveService = new ResolveService();
        resolveService.RegisterType(typeof(IFailingAutoStartService), typeof(FailingAutoStartService), LifeTimeMode.SingleInstance);
        resolveService.RegisterType(typeof(IAutoStartService), typeof(AutoStartedService), LifeTimeMode.SingleInstance);
        resolveService.RegisterType(typeof(ISingletonService), typeof(Service), LifeTimeMode.SingleInstance);
        resolveService.Initialize(null, false);
        // Started is static and shared across tests, so it is cleared after Initialize and right
        // before auto-start.
        AutoStartedService.Started.Clear();
        var failures = new List<(Type Type, Exception Exception)>();

        // With a handler, the failing service is reported with its service type and exception, and
        // AutoStartedService still starts once.
        ResolveHelper.AutoStartServices<ISingletonResolvableObject>(resolveService, (type, exception) => failures.Add((type, exception)));

        Assert.Equal(typeof(IFailingAutoStartService), Assert.Single(failures).Type);
        Assert.Equal("cannot start", failures[0].Exception.Message);
        Assert.Single(AutoStartedService.Started);
        // Without a handler the failure is thrown as InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => ResolveHelper.AutoStartServices<ISingletonResolvableObject>(resolveService, null!));
    }

    [Fact]
    public void TypedRegistrarHelpersRegisterWithAndWithoutFactory()
    {
        var fromFactory = new Service();
        using var plain = new ResolveService();
        // The helpers register a singleton and a scoped mapping; without a factory the
        // implementation type is constructed.
        new BaseCore<ExampleContext>.SingletonTypeRegistrarHelper<ISingletonService, Service>().Register(plain);
        new BaseCore<ExampleContext>.ScopedTypeRegistrarHelper<IScopedService, Service>().Register(plain);
        plain.Initialize(null, false);
        using var withFactory = new ResolveService();
        // With a factory both helpers return its object, so singleton and scoped resolution give
        // the same fromFactory instance.
        new BaseCore<ExampleContext>.SingletonTypeRegistrarHelper<ISingletonService, Service>(_ => fromFactory).Register(withFactory);
        new BaseCore<ExampleContext>.ScopedTypeRegistrarHelper<IScopedService, Service>(_ => fromFactory).Register(withFactory);
        withFactory.Initialize(null, false);

        using var scope1 = plain.CreateScopes();
        using var scope2 = plain.CreateScopes();
        // Singletons resolved from root and scope are the same object; scoped ones differ between
        // scopes.
        Assert.Same(plain.Resolve<ISingletonService>(), scope1.TypeResolver.Resolve<ISingletonService>());
        Assert.NotSame(scope1.TypeResolver.Resolve<IScopedService>(), scope2.TypeResolver.Resolve<IScopedService>());
        using var factoryScope = withFactory.CreateScopes();
        Assert.Same(fromFactory, withFactory.Resolve<ISingletonService>());
        Assert.Same(fromFactory, factoryScope.TypeResolver.Resolve<IScopedService>());
    }
}
