namespace PRILEVIA.Define.Services.Services.Logging;

/// <summary>
/// Hands out loggers by context: a type or a name.
/// </summary>
public interface ILogService : ISingletonResolvableObject
{
    ILogger ForContext(Type type);

    ILogger ForContext(string contextName);
}

public interface ILogger
{
    void Debug(string message);

    void Error(string message, Exception exception);

    void Error(Exception exception);

    void Error(string message);

    void Warning(string message);

    void Info(string message);
}

/// <summary>
/// Static logger for code that is not resolved by the container; the core initializes it once it
/// is built. Errors written before that are dropped.
/// </summary>
public static class WorkspaceLogger
{
    private static ILogger? _logger;

    public static void Initialize(ILogService logService)
    {
        _logger = logService.ForContext("default");
    }

    public static void Error(Exception exception)
    {
        _logger?.Error(exception);
    }

    public static void Error(string message)
    {
        _logger?.Error(message);
    }
}
