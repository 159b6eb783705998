namespace PRILEVIA.Define.Services.Services.Resolver;

public interface ITypeResolver
{
    /// <summary>
    /// Resolves a registered type; throws TypeResolverFailedToResolveTypeException when it cannot.
    /// </summary>
    object Resolve(Type type);

    T[] ResolveAll<T>() where T : IMultipleResolveRegistrationSupport;

    IEnumerable<Type> GetAllRegisteredTypes();
}
