/*
 * Typed Resolve: casts what the resolver returns to T, so a mismatched registration throws
 * InvalidCastException.
 */
namespace PRILEVIA.Define.Services.Services.Resolver;

public static class TypeResolverExtensions
{
    public static T Resolve<T>(this ITypeResolver typeResolver)
    {
        return (T)typeResolver.Resolve(typeof(T));
    }
}
