namespace PRILEVIA.Define.Services;

/// <summary>
/// What an exception reported to UnhandledExceptionSink was registered with, so a receiver can
/// tell whose it is.
/// </summary>
public interface IExceptionHandlingContext
{
}

public sealed class ExceptionEventArgs : EventArgs
{
    public ExceptionEventArgs(Exception exception, object sender, object? target, IExceptionHandlingContext? context)
    {
        Exception = exception;
        Sender = sender;
        Target = target;
        Context = context;
    }

    public Exception Exception { get; }

    public object Sender { get; }

    public object? Target { get; }

    public IExceptionHandlingContext? Context { get; }
}

/// <summary>
/// Where code that runs with no caller to throw to (auto-start, timers) reports its exceptions;
/// subscribers of ExceptionRegistered receive them.
/// </summary>
public static class UnhandledExceptionSink
{
    public static event EventHandler<ExceptionEventArgs>? ExceptionRegistered;

    public static void RegisterException(Exception exception, object sender, object? target, IExceptionHandlingContext? context)
    {
        ExceptionRegistered?.Invoke(sender, new ExceptionEventArgs(exception, sender, target, context));
    }
}
