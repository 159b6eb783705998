/*
 * Wraps a Microsoft.Extensions.DependencyInjection service collection in two phases. First, types
 * are registered through RegisterType while no provider exists. Then Initialize builds or accepts
 * a provider; after that, registration throws, while Resolve, ResolveAll and CreateScopes work.
 * Every resolve path goes through the nested Resolver, which rejects multi-registration types in
 * single mode and turns a missing service into TypeResolverFailedToResolveTypeException. Factory
 * registrations receive a TypeResolverProxy over whichever provider is building the instance, and
 * scopes hand out a ScopedTypeResolver over the scope's provider.
 */
using Microsoft.Extensions.DependencyInjection;
using PRILEVIA.Core.Properties;
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.NetExtension.Extensions;
using PRILEVIA.NetExtension.Helpers;
using PRILEVIA.NetExtension.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PRILEVIA.Core.Services;

public sealed class ResolveService : DisposableObject, ITypeRegistrar, IRootTypeResolver
{
    public IServiceCollection Services => _services;

    private readonly IServiceCollection _services;

    private readonly object _serviceProviderLock = new();

    private IServiceProvider? _serviceProvider;

    public ResolveService(IServiceCollection? serviceCollection = null)
    {
        _services = serviceCollection ?? new ServiceCollection();
        // The service registers itself as IRootTypeResolver, so that descriptor also counts in
        // GetAllRegisteredTypes.
        _services.AddSingleton<IRootTypeResolver>(this);
    }

    /// <summary>
    /// Maps PerObject to transient, SingleInstance to singleton and SinglePerResolutionScope to
    /// scoped. The checks run first, so a rejected call leaves the collection unchanged.
    /// </summary>
    public void RegisterType(Type type, Type to, LifeTimeMode lifeTimeMode)
    {
        CheckIsNotDisposed();
        CheckServiceProviderIsNotBuiltYet();
        CheckTypeIsNotRegisteredYet(type);

        switch (lifeTimeMode)
        {
            case LifeTimeMode.PerObject:
                // Only transient registrations are checked against AutoStartAttribute; singleton
                // and scoped ones may carry it.
                CheckTransientTypeIsNotMarkedForAutoStart(type);
                _services.AddTransient(type, to);
                break;
            case LifeTimeMode.SingleInstance:
                _services.AddSingleton(type, to);
                break;
            case LifeTimeMode.SinglePerResolutionScope:      
                _services.AddScoped(type, to);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(lifeTimeMode), lifeTimeMode, null);
        }
    }

    public void RegisterType(Type type, LifeTimeMode lifeTimeMode, Func<ITypeResolver, object> resolver)
    {
        CheckIsNotDisposed();
        CheckServiceProviderIsNotBuiltYet();
        CheckTypeIsNotRegisteredYet(type);

        switch (lifeTimeMode)
        {
            case LifeTimeMode.PerObject:
                CheckTransientTypeIsNotMarkedForAutoStart(type);
                // The factory gets a proxy over the provider that is building the instance. A
                // scoped registration resolved inside a scope therefore sees that scope's
                // services.
                _services.AddTransient(type, provider => resolver(new TypeResolverProxy(this, provider)));
                break;
            case LifeTimeMode.SingleInstance:
                _services.AddSingleton(type, provider => resolver(new TypeResolverProxy(this, provider)));
                break;
            case LifeTimeMode.SinglePerResolutionScope:              
                _services.AddScoped(type, provider => resolver(new TypeResolverProxy(this, provider)));
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(lifeTimeMode), lifeTimeMode, null);
        }
    }

    public void RegisterType(Type type, LifeTimeMode lifeTimeMode)
    {
        CheckIsNotDisposed();
        CheckServiceProviderIsNotBuiltYet();
        CheckTypeIsNotRegisteredYet(type);

        switch (lifeTimeMode)
        {
            case LifeTimeMode.PerObject:
                CheckTransientTypeIsNotMarkedForAutoStart(type);
                _services.AddTransient(type);
                break;
            case LifeTimeMode.SingleInstance:
                _services.AddSingleton(type);
                break;
            case LifeTimeMode.SinglePerResolutionScope:              
                _services.AddScoped(type);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(lifeTimeMode), lifeTimeMode, null);
        }
    }

    private void CheckServiceProviderIsNotBuiltYet()
    {
        if (_serviceProvider is not null)
            throw new InvalidOperationException(Resources.ResolveService_CheckServiceProviderIsNotBuiltYet_Service_provider_is_already_built);
    }

    private void CheckTypeIsNotRegisteredYet(Type type)
    {
        // Types implementing IMultipleResolveRegistrationSupport may be registered any number of
        // times and are read back later with ResolveAll.
        if (typeof(IMultipleResolveRegistrationSupport).IsAssignableFrom(type))
            return;

        // Scans the ServiceType of every descriptor. For example, registering the same interface
        // twice as a singleton throws on the second call.
        if (GetAllRegisteredTypes().Contains(type))
            throw new InvalidOperationException(string.Format(
                Resources.ResolveService_CheckTypeIsNotRegisteredYet_Type_is_already_registered, 
                type, nameof(IMultipleResolveRegistrationSupport)));
    }

    private IServiceProvider GetServiceProvider()
    {
        lock (_serviceProviderLock)
        {
            if (_serviceProvider is null)
                throw new InvalidOperationException(Resources.ResolveService_GetServiceProvider_Service_provider_is_not_built_yet);

            return _serviceProvider;
        }
    }

    /// <summary>
    /// A null provider is built from the collection here. Once a provider is stored, further
    /// RegisterType calls throw because it is no longer null, and a second Initialize also throws.
    /// </summary>
    public void Initialize(IServiceProvider? serviceProvider, bool autoStartServices)
    {
        serviceProvider ??= _services.BuildServiceProvider();

        lock (_serviceProviderLock)
        {
            if (_serviceProvider is not null)
                throw new InvalidOperationException("Service provider already initialized");
        }

        _serviceProvider = serviceProvider;

        // Autostart failures are not thrown. Each one is wrapped and passed to
        // UnhandledExceptionSink together with the IApplicationContext, which GetService returns
        // as null when none is registered.
        if (autoStartServices)
            ResolveHelper.AutoStartServices<ISingletonResolvableObject>(this, (serviceType, exception) =>
                UnhandledExceptionSink.RegisterException(new InvalidOperationException(Resources.ResolveService_Initialize_Autostart_service_failed_to_run, exception), this, this,
                    serviceProvider.GetService<IApplicationContext>()));
    }

    private static void CheckTransientTypeIsNotMarkedForAutoStart(Type type)
    {
        // The type itself, as an interface registered for its implementation, and the
        // interfaces it implements are checked for AutoStartAttribute.
        var markedInterface = type
            .GetInterfaces()
            .Prepend(type)
            .FirstOrDefault(x => x.GetCustomAttribute<AutoStartAttribute>() is not null);

        // Names the first marked type found; the type itself is checked before its interfaces.
        if (markedInterface is not null)
            throw new InvalidOperationException(string.Format(Resources.ResolveService_TransientTypeAutoStart, markedInterface));
    }

    /// <summary>
    /// Yields one entry per descriptor, so a multi-registration type appears once for each
    /// registration.
    /// </summary>
    public IEnumerable<Type> GetAllRegisteredTypes() => Services.Select(x => x.ServiceType);

    public object Resolve(Type type)
    {
        CheckIsNotDisposed();
        // Throws through GetServiceProvider when called before Initialize.
        var serviceProvider = GetServiceProvider();
        return Resolver.Resolve(type, serviceProvider);
    }

    public T[] ResolveAll<T>() where T : IMultipleResolveRegistrationSupport
    {
        CheckIsNotDisposed();
        var serviceProvider = GetServiceProvider();
        return Resolver.ResolveAll<T>(serviceProvider);
    }

    private static class Resolver
    {
        /// <summary>
        /// Shared by the root service, the proxies and the scoped resolvers, so every resolve path
        /// applies the same rules.
        /// </summary>
        public static object Resolve(Type type, IServiceProvider serviceProvider)
        {
            if (typeof(IMultipleResolveRegistrationSupport).IsAssignableFrom(type))
                throw new TypeResolverFailedToResolveTypeException(type, Resources.ResolveService_Resolve_Specified_type_cannot_be_resolved_in_a_single_mode);

            // GetService returns null for an unregistered type; that null is turned into a
            // resolver exception instead of being returned.
            return serviceProvider.GetService(type) ?? throw new TypeResolverFailedToResolveTypeException(type, Resources.ResolveService_Resolve_Cannot_find_implementation);
        }

        public static T[] ResolveAll<T>(IServiceProvider serviceProvider) where T : IMultipleResolveRegistrationSupport
        {
            // When nothing is registered the result is an empty array, not an exception.
            return serviceProvider.GetServices<T>().ToArray();
        }
    }

    /// <summary>
    /// Passed to factory delegates. It resolves from the provider given to the factory, not from
    /// the root one, while the type listing comes from the parent.
    /// </summary>
    private sealed class TypeResolverProxy : ITypeResolver
    {
        private readonly ResolveService _parent;
        private readonly IServiceProvider _serviceProvider;

        public TypeResolverProxy(ResolveService parent, IServiceProvider serviceProvider)
        {
            _parent = parent;
            _serviceProvider = serviceProvider;
        }

        public object Resolve(Type type)
        {
            return Resolver.Resolve(type, _serviceProvider);
        }

        public T[] ResolveAll<T>() where T : IMultipleResolveRegistrationSupport
        {
            return Resolver.ResolveAll<T>(_serviceProvider);
        }

        public IEnumerable<Type> GetAllRegisteredTypes()
        {
            return _parent.GetAllRegisteredTypes();
        }
    }

    private sealed class ScopedTypeResolver : IScopedTypeResolver
    {
        public int Level { get; }

        private readonly ResolveService _parent;
        private readonly IServiceProvider _serviceProvider;
        private readonly System.Collections.IDictionary _registeredServices;

        public ScopedTypeResolver(ResolveService parent, IServiceProvider serviceProvider, int level)
        {
            _parent = parent;
            _serviceProvider = serviceProvider;
            Level = level;

            // Reads the non-public ResolvedServices property of the scope's provider by
            // reflection, so construction depends on that provider's runtime type having it.
            var propertyResolvedServices = _serviceProvider.GetType().GetProperty("ResolvedServices", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .GetValueOrThrow();

            _registeredServices = (System.Collections.IDictionary)propertyResolvedServices.GetValue(_serviceProvider).GetValueOrThrow();
        }

        public object Resolve(Type type)
        {
            return Resolver.Resolve(type, _serviceProvider);
        }

        public T[] ResolveAll<T>() where T : IMultipleResolveRegistrationSupport
        {
            return Resolver.ResolveAll<T>(_serviceProvider);
        }

        public IEnumerable<Type> GetAllRegisteredTypes()
        {
            return _parent.GetAllRegisteredTypes();
        }

        /// <summary>
        /// Compares by reference against every instance this scope has resolved so far; an instance
        /// not yet resolved through this scope gives false.
        /// </summary>
        public bool Contains(IScopedResolvableObject o) => _registeredServices.Values.SelectFrom(x => x).Any(value => o == value);
    }

    private sealed class TypeResolverScopes : ITypeResolverScopes
    {
        public IScopedTypeResolver TypeResolver => _typeResolver;

        private readonly IServiceScope _serviceScope;
        private readonly ScopedTypeResolver _typeResolver;

        public TypeResolverScopes(ResolveService parent, IServiceScope serviceScope, int level)
        {
            _serviceScope = serviceScope;
            
            _typeResolver = new ScopedTypeResolver(parent, serviceScope.ServiceProvider, level);
        }

        public void Dispose()
        {
            // Disposing the underlying scope releases the disposable scoped instances it created.
            _serviceScope.Dispose();
        }
    }

    public ITypeResolverScopes CreateScopes()
    {
        CheckIsNotDisposed();
        var scope = GetServiceProvider().CreateScope();
        // The returned scopes start at level 1.
        return new TypeResolverScopes(this, scope, 1);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            lock (_serviceProviderLock)
            {
                // The provider is disposed only if Initialize stored one and it is disposable; the
                // field still holds the reference afterwards.
                if (_serviceProvider is IDisposable disposable)
                    disposable.Dispose();
            }
        }
    }
}
