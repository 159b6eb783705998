namespace PRILEVIA.Define.Services.Services.Resolver;

public interface ITypeRegistrar
{
    /// <summary>
    /// Registers the implementation type 'to' for the service type.
    /// </summary>
    void RegisterType(Type type, Type to, LifeTimeMode lifeTimeMode);

    /// <summary>
    /// Registers a factory for the service type.
    /// </summary>
    void RegisterType(Type type, LifeTimeMode lifeTimeMode, Func<ITypeResolver, object> resolver);

    /// <summary>
    /// Registers a type as its own implementation.
    /// </summary>
    void RegisterType(Type type, LifeTimeMode lifeTimeMode);
}
