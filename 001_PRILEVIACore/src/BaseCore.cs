/*
 * Builds the dependency container and its logging for an application context, then exposes the
 * result as a root resolver. The constructor creates a ResolveService, wraps it in a registrar
 * facade and runs InitializeCore. InitializeCore sets up logging, lets the subclass register its
 * types, initializes the resolver and finally hands the resolved log service to static helpers.
 * The nested helpers carry deferred scoped or singleton registrations. The facade also records
 * which assemblies supplied registrations. Disposal releases the resolver and the logger provider
 * built during initialization.
 */
using System.Diagnostics;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using PRILEVIA.Core.Logging.Delegating;
using PRILEVIA.Core.Logging.File;
using PRILEVIA.Core.Services;
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services;
using PRILEVIA.Define.Services.Services.Logging;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.NetExtension.Extensions;
using PRILEVIA.NetExtension.Helpers;
using PRILEVIA.NetExtension.Misc;
using ILogger = PRILEVIA.Define.Services.Services.Logging.ILogger;

namespace PRILEVIA.Core
{
	public abstract partial class BaseCore<T> : IDisposable where T : IApplicationContext
	{
		#region Nested Types

		/// <summary>
		/// One deferred registration that places an implementation behind TInterface once a
		/// registrar is handed to Register.
		/// </summary>
		public interface ITypeRegistrarHelper<out TInterface> where TInterface : IResolvableObject
		{
			void Register(ITypeRegistrar typeRegistrar);
		}

		public class ScopedTypeRegistrarHelper<TInterface, TImplementation> : IScopedTypeRegistrarHelper<TInterface> where TInterface : IScopedResolvableObject
			where TImplementation : class, TInterface
		{
			/// <summary>
			/// Null when the parameterless constructor is used; Register then registers the plain
			/// type pair and leaves construction to the registrar instead of calling a factory.
			/// </summary>
			private readonly Func<ITypeResolver, TImplementation> _factoryFunc;

			public ScopedTypeRegistrarHelper()
			{
			}

			public ScopedTypeRegistrarHelper(Func<ITypeResolver, TImplementation> factoryFunc)
			{
				_factoryFunc = factoryFunc;
			}

			public void Register(ITypeRegistrar typeRegistrar)
			{
				if (_factoryFunc == null)
				{
					typeRegistrar.RegisterScoped<TInterface, TImplementation>();
				}
				else
				{
					typeRegistrar.RegisterScoped<TInterface, TImplementation>(_factoryFunc);
				}
			}
		}

		public class SingletonTypeRegistrarHelper<TInterface, TImplementation> : ISingletonTypeRegistrarHelper<TInterface> where TInterface : ISingletonResolvableObject
			where TImplementation : class, TInterface
		{
			/// <summary>
			/// Same rule as the scoped helper: null selects plain type registration, otherwise the
			/// singleton is created through this factory from the resolver.
			/// </summary>
			private readonly Func<ITypeResolver, TImplementation> _factoryFunc;

			public SingletonTypeRegistrarHelper()
			{
			}

			public SingletonTypeRegistrarHelper(Func<ITypeResolver, TImplementation> factoryFunc)
			{
				_factoryFunc = factoryFunc;
			}

			public void Register(ITypeRegistrar typeRegistrar)
			{
				if (_factoryFunc == null)
				{
					typeRegistrar.RegisterSingleton<TInterface, TImplementation>();
				}
				else
				{
					typeRegistrar.RegisterSingleton<TInterface, TImplementation>(_factoryFunc);
				}
			}
		}

		/// <summary>
		/// This is internal facade that hold internal operations reference
		/// </summary>
		private sealed class TypeRegistrarEx : ITypeRegistrarEx
		{
			/// <summary>
			/// Every registration made through this facade reaches the wrapped registrar, which
			/// BaseCore passes in as its ResolveService.
			/// </summary>
			public TypeRegistrarEx(ITypeRegistrar typeRegistrar)
			{
				TypeRegistrar = typeRegistrar;
			}

			private ITypeRegistrar TypeRegistrar { get; }

			/// <summary>
			/// Assemblies whose initializers have run, in first-seen order and without repeats;
			/// BaseCore.Assemblies exposes this list read-only.
			/// </summary>
			private readonly List<Assembly> _assemblies = new List<Assembly>();

			public List<Assembly> Assemblies => _assemblies;

			void ITypeRegistrar.RegisterType(Type type, Type to, LifeTimeMode lifeTimeMode)
			{
				TypeRegistrar.RegisterType(type, to, lifeTimeMode);
			}

			void ITypeRegistrar.RegisterType(Type type, LifeTimeMode lifeTimeMode, Func<ITypeResolver, Object?> resolver)
			{
				TypeRegistrar.RegisterType(type, lifeTimeMode, resolver);
			}

			void ITypeRegistrar.RegisterType(Type type, LifeTimeMode lifeTimeMode)
			{
				TypeRegistrar.RegisterType(type, lifeTimeMode);
			}

			/// <summary>
			/// Accepts only a static method declared on a static class, runs it right away against
			/// the wrapped registrar, and then records the declaring assembly.
			/// </summary>
			public void AddAssemblyUnitInitializer(Action<ITypeRegistrar> registration)
			{
				if (!registration.Method.IsStatic)
				{
					throw new InvalidOperationException(String.Format(Properties.Resources.BaseCore_AddAssemblyUnitInitializer_Method_must_be_static, registration.Method));
				}

				Type type = registration.Method.DeclaringType.GetValueOrThrow();
				// A C# static class is emitted as both abstract and sealed, so this match accepts
				// static classes and rejects every other declaring type.
				if (type is not { IsAbstract: true, IsSealed: true })
				{
					throw new InvalidOperationException(Properties.Resources.BaseCore_AddAssemblyUnitInitializer_Initializer_type_must_be_static_class);
				}

				// If the registration throws, the exception propagates before the assembly is
				// recorded, so Assemblies lists only initializers that completed.
				registration(TypeRegistrar);

				Assembly assembly = type.Assembly;
				if (!_assemblies.Contains(assembly))
				{
					_assemblies.Add(assembly);
				}
			}
		}

		#endregion

		private readonly ResolveService _resolveService;
		private readonly TypeRegistrarEx _typeRegistrarEx;
		/// <summary>
		/// Assigned inside the AddLogging callback as either a file or a delegate provider, and
		/// disposed in Dispose.
		/// </summary>
		private ILoggerProvider? _loggerProvider;

		protected abstract void RegisterTypes(ITypeRegistrarEx typeRegistrar, T applicationContext);

		private ITypeRegistrarEx TypeRegistrar => _typeRegistrarEx;

		/// <summary>
		/// The order matters: logging first, then subclass registrations, then resolver
		/// initialization, and only then resolving ILogService, which needs the built container.
		/// </summary>
		private void InitializeCore(T applicationContext, Action<String>? logOutputFunc, Action<ILoggingBuilder> configureAction, IServiceProvider? serviceProvider = null)
		{
			_resolveService.Services.AddLogging(builder =>
			{
				configureAction(builder);

				// Without an output delegate, log output goes to files under the context's
				// LogFolder; with one, each entry is passed to that delegate.
				if (logOutputFunc == null)
				{
					_loggerProvider = new FileLoggerProvider(applicationContext.LogFolder);
				}
				else
				{
					_loggerProvider = new DelegateLoggerProvider(logOutputFunc);
				}

				// Calling ConfigureLogging from submodule
				ConfigureLogging(builder);
				// The provider is added after the subclass hook, so ConfigureLogging can add
				// providers and filters but cannot see this provider.
				builder.AddProvider(_loggerProvider);
			});

			RegisterTypes(TypeRegistrar, applicationContext);

			// AutoStartServices is passed through here, which is why the constructor assigns it
			// before calling InitializeCore.
			_resolveService.Initialize(serviceProvider, AutoStartServices);

			ILogger logger = _resolveService.Resolve<ILogService>().ForContext("default");
			WorkspaceLogger.Initialize(_resolveService.Resolve<ILogService>());
			LogHelper.Initialize(logger.Error);
		}

		protected virtual void ConfigureLogging(ILoggingBuilder builder)
		{
		}

		public IRootTypeResolver RootTypeResolver => _resolveService;
		protected bool AutoStartServices { get; }

		protected void InitializeResolveService(IServiceProvider? serviceProvider = null)
		{
			_resolveService.Initialize(serviceProvider, AutoStartServices);
		}

		public IReadOnlyCollection<Assembly> Assemblies => _typeRegistrarEx.Assemblies;

		/// <summary>
		/// RegisterTypes and ConfigureLogging are virtual calls made from this base constructor, so
		/// overrides run before the derived constructor body and can rely only on the arguments
		/// passed in.
		/// </summary>
		protected BaseCore(T applicationContext, IServiceCollection? serviceCollection = null, bool autoStartServices = true, Action<String>? logOutputFunc = null)
		{
			_resolveService = new ResolveService(serviceCollection);
			_typeRegistrarEx = new TypeRegistrarEx(_resolveService);
			AutoStartServices = autoStartServices;
			InitializeCore(applicationContext, logOutputFunc, builder =>
			{
				builder.SetMinimumLevel(LogLevel.Trace);
			});
		}

		/// <summary>
		/// The resolve service is disposed before the logger provider, so services can still log
		/// while they are being disposed.
		/// </summary>
		protected virtual void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				_resolveService.Dispose();
				_loggerProvider?.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public virtual bool IsAttachedException(ExceptionEventArgs args)
		{
			IContainerIdentity? identity = args.Context as IContainerIdentity;
			// True only when the exception context carries a container id equal to the id of the
			// IApplicationContext resolved from this core; any other context yields false.
			return identity != null && ((IContainerIdentity)_resolveService.Resolve<IApplicationContext>()).ContainerId == identity.ContainerId;
		}
	}
}
