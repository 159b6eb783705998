/*
 * Creates a DelegateLogger for each requested category, and all of them write through one shared
 * callback; disposing the provider does nothing.
 */
using System;
using Microsoft.Extensions.Logging;

namespace PRILEVIA.Core.Logging.Delegating;

public sealed class DelegateLoggerProvider : ILoggerProvider
{
  
    private readonly Action<string> _testOutputHelper;

    public DelegateLoggerProvider(Action<string> testOutputHelper)
    {
        _testOutputHelper = testOutputHelper;
    }

    /// <summary>
    /// Each call creates a new logger, and nothing is cached.
    /// </summary>
    public ILogger CreateLogger(string categoryName)
    {
        return new DelegateLogger(_testOutputHelper, categoryName);
    }

    void IDisposable.Dispose()
    {
    }
}
