/*
 * Formats each log entry as one line of timestamp, level, category and message, and passes it to a
 * string callback the caller supplies. When an exception is given, its message and stack trace
 * follow as a second callback call.
 */
using System;
using Microsoft.Extensions.Logging;

namespace PRILEVIA.Core.Logging.Delegating;

public class DelegateLogger : ILogger
{
    private sealed class NoopDisposable : IDisposable
    {
        public static readonly NoopDisposable Instance = new();

        void IDisposable.Dispose()
        {
        }
    }

    private readonly Action<string> _logFunc;
    private readonly string _categoryName;

    public DelegateLogger(Action<string> logFunc, string categoryName)
    {
        _logFunc = logFunc;
        _categoryName = categoryName;
    }

    /// <summary>
    /// Scopes are not tracked, so every call gets back the same shared do-nothing disposable.
    /// </summary>
    public IDisposable BeginScope<TState>(TState state) where TState : notnull
    {
        return NoopDisposable.Instance;
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return true;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        var formattedMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.ffff}|{logLevel}|{_categoryName}|{formatter(state, exception)}";

        // Loggers from one provider share the same delegate instance, so locking on it keeps their
        // writes in order. An entry and its exception text therefore stay next to each other.
        lock (_logFunc)
        {
            _logFunc(formattedMessage);
        
            if (exception is not null)
            {
                _logFunc($"{exception.Message}{Environment.NewLine}Stack trace:{Environment.NewLine}{exception.StackTrace}");
            }
         
        }
       
    }
}
