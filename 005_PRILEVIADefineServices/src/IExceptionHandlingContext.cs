namespace PRILEVIA.Define.Services;

/// <summary>
/// What an exception reported to UnhandledExceptionSink was registered with, so a receiver can
/// tell whose it is.
/// </summary>
public interface IExceptionHandlingContext
{
}
