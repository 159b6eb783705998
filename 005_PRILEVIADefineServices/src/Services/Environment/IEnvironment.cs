using PRILEVIA.NetExtension.Misc.Events;

namespace PRILEVIA.Define.Services.Services.Environment;

/// <summary>
/// The process as the services see it: its clock, its timers and its exit.
/// </summary>
public interface IEnvironment : ISingletonResolvableObject
{
    /// <summary>
    /// Raises ExitEvent.
    /// </summary>
    void Exit();

    DateTime GetNow();

    /// <summary>
    /// Calls the callback after dueTime, then every period, until the timer is disposed or the
    /// callback throws; the exception then goes to UnhandledExceptionSink with the given context.
    /// </summary>
    ITimer RunTimer(Action callback, TimeSpan dueTime, TimeSpan period, TimerTickExecutionType timerTickExecutionType = TimerTickExecutionType.Default,
        IExceptionHandlingContext? exceptionHandlingContext = null);

    IEvent<EventArgs> ExitEvent { get; }
}
