namespace PRILEVIA.Define.Services;

/// <summary>
/// Where code that runs with no caller to throw to (auto-start, timers) reports its exceptions;
/// subscribers of ExceptionRegistered receive them.
/// </summary>
public static class UnhandledExceptionSink
{
    public static event EventHandler<ExceptionEventArgs>? ExceptionRegistered;

    public static void RegisterException(Exception exception, object sender, object? target, IExceptionHandlingContext? context)
    {
        ExceptionRegistered?.Invoke(sender, new ExceptionEventArgs(exception, target, context));
    }
}
