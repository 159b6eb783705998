namespace PRILEVIA.Define.Services;

/// <summary>
/// What a host tells the services about where it keeps its files; the host registers it.
/// </summary>
public interface IApplicationContext : IExceptionHandlingContext, ISingletonResolvableObject, IContainerIdentity
{
    string LogFolder { get; }

    string DatabaseFolder { get; }
}
