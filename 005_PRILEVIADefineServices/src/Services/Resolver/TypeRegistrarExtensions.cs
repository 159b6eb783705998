/*
 * Generic shortcuts over ITypeRegistrar that fix the lifetime from the interface constraint:
 * scoped registrations need an IScopedResolvableObject and map to SinglePerResolutionScope,
 * singleton ones need an ISingletonResolvableObject and map to SingleInstance. Each comes as a
 * type mapping and as a factory form, and all of them forward to the non-generic RegisterType.
 */
namespace PRILEVIA.Define.Services.Services.Resolver;

public static class TypeRegistrarExtensions
{
    public static void RegisterScoped<TInterface, TImplementation>(this ITypeRegistrar typeRegistrar)
        where TInterface : IScopedResolvableObject
        where TImplementation : class, TInterface
    {
        typeRegistrar.RegisterType(typeof(TInterface), typeof(TImplementation), LifeTimeMode.SinglePerResolutionScope);
    }

    public static void RegisterScoped<TInterface, TImplementation>(this ITypeRegistrar typeRegistrar, Func<ITypeResolver, TImplementation> factory)
        where TInterface : IScopedResolvableObject
        where TImplementation : class, TInterface
    {
        // The typed factory fits the Func<ITypeResolver, object> parameter through delegate
        // return-type covariance, which applies because the class constraint makes TImplementation
        // a reference type.
        typeRegistrar.RegisterType(typeof(TInterface), LifeTimeMode.SinglePerResolutionScope, factory);
    }

    public static void RegisterSingleton<TInterface, TImplementation>(this ITypeRegistrar typeRegistrar)
        where TInterface : ISingletonResolvableObject
        where TImplementation : class, TInterface
    {
        typeRegistrar.RegisterType(typeof(TInterface), typeof(TImplementation), LifeTimeMode.SingleInstance);
    }

    public static void RegisterSingleton<TInterface, TImplementation>(this ITypeRegistrar typeRegistrar, Func<ITypeResolver, TImplementation> factory)
        where TInterface : ISingletonResolvableObject
        where TImplementation : class, TInterface
    {
        typeRegistrar.RegisterType(typeof(TInterface), LifeTimeMode.SingleInstance, factory);
    }
}
