namespace PRILEVIA.Define.Services.Services.Logging;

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
