namespace PRILEVIA.Define.Services.Services.Logging;

/// <summary>
/// Hands out loggers by context: a type or a name.
/// </summary>
public interface ILogService : ISingletonResolvableObject
{
    ILogger ForContext(Type type);

    ILogger ForContext(string contextName);
}
