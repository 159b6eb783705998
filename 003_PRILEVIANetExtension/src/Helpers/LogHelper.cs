namespace PRILEVIA.NetExtension.Helpers;

/// <summary>
/// Static error sink for code that has no logger of its own; the host hands in where the errors
/// go. Errors written before that are dropped.
/// </summary>
public static class LogHelper
{
    private static Action<string, Exception>? _writeError;

    public static void Initialize(Action<string, Exception> writeError)
    {
        _writeError = writeError;
    }

    public static void WriteError(string message, Exception exception)
    {
        _writeError?.Invoke(message, exception);
    }
}
