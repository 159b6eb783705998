/*
 * Resolution failure whose message puts the type first, as "Some.Type: message".
 */
namespace PRILEVIA.Define.Services.Services.Resolver;

public sealed class TypeResolverFailedToResolveTypeException : Exception
{
    public TypeResolverFailedToResolveTypeException(Type type, string message)
        : base(string.Format("{0}: {1}", type, message))
    {
    }
}
