/*
 * Carries a caught exception, the object it came from and the context it was registered with;
 * Target and Context may be null.
 */
namespace PRILEVIA.Define.Services;

public sealed class ExceptionEventArgs : EventArgs
{
    public ExceptionEventArgs(Exception exception, object? target, IExceptionHandlingContext? context)
    {
        Exception = exception;
        Target = target;
        Context = context;
    }

    public Exception Exception { get; }

    public object? Target { get; }

    public IExceptionHandlingContext? Context { get; }
}
