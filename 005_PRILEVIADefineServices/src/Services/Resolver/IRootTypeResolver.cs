namespace PRILEVIA.Define.Services.Services.Resolver;

/// <summary>
/// The container's own resolver; it opens resolution scopes.
/// </summary>
public interface IRootTypeResolver : ITypeResolver
{
    ITypeResolverScopes CreateScopes();
}
