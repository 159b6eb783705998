namespace PRILEVIA.Define.Services.Services.Resolver;

/// <summary>
/// An open resolution scope; disposing it ends the scope and disposes what it created.
/// </summary>
public interface ITypeResolverScopes : IDisposable
{
    IScopedTypeResolver TypeResolver { get; }
}
