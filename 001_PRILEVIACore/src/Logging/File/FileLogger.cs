/*
 * Turns log entries into text lines and hands each one, with its timestamp, to a
 * DiskOperationsEngine queue instead of writing to disk itself. Each line holds the date, time,
 * severity, category and message. An exception adds its whole inner-exception chain and the stack
 * traces.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRILEVIA.Core.Logging.File;

internal sealed class FileLogger : ILogger
{
    private const string LogLineSeparator = "|"; 
    
    private const string LogLineDateEntry = "{date}"; 
    private const string LogLineTimeEntry = "{time}"; 
    private const string LogLineSeverityEntry = "{severity}"; 
    private const string LogLineSourceEntry = "{source}"; 
    private const string LogLineMessageEntry = "{message}";

    private const string DefaultDateFormat = "yyyy-MM-dd";
    private const string DefaultTimeFormat = "HH:mm:ss.ffff";
    
    /// <summary>
    /// Expands to "{date} {time}|{severity}|{source}|{message}". For example, a warning in category
    /// Orders becomes "yyyy-MM-dd HH:mm:ss.ffff|Warning|Orders|text", with real values filled in.
    /// </summary>
    private const string LogLineFormat = LogLineDateEntry + " " + LogLineTimeEntry + 
                                         LogLineSeparator + LogLineSeverityEntry +
                                         LogLineSeparator + LogLineSourceEntry +
                                         LogLineSeparator + LogLineMessageEntry;

    private readonly DiskOperationsEngine _engine;
    
    private readonly string? _context;

    public FileLogger(DiskOperationsEngine engine, string context)
    {
        _engine = engine;
        _context = context;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        // One clock reading is used both for the printed time and for the queued timestamp, so the
        // engine picks the file by the same moment the line shows.
        var time = DateTime.Now;
        
        var formattedMessage =
            FormatLine(time, logLevel, formatter( state, exception));

        if (exception is not null)
        {
            var exceptions = new List<Exception>();
            
            // Walks from the outermost exception to the innermost, so the list order matches the "
            // << " chain, for example wrapper << cause.
            for (var ex = exception; ex is not null; ex = ex.InnerException)
            {
                exceptions.Add(ex);
            }

            formattedMessage += string.Join(" << ", exceptions.Select(ex =>
                $" {ex.GetType()}: {ex.Message}"));
            
            // The stack traces follow the same order, separated by a marker line; a missing trace
            // becomes an empty string.
            var stackTrace = string.Join("\r\n   <<<<<<<<<\r\n", exceptions.Select(ex => ex.StackTrace ?? ""));

            formattedMessage += 
                Environment.NewLine +
                "Stack trace:" + Environment.NewLine + 
                stackTrace;
        }
        
        _engine.Enqueue(time, formattedMessage);
    }

    private string FormatLine(DateTime recordTime, LogLevel logLevel, string message)
    {
        var sb = new StringBuilder(LogLineFormat);
        sb.Replace(LogLineDateEntry, recordTime.ToString(DefaultDateFormat));
        sb.Replace(LogLineTimeEntry, recordTime.ToString(DefaultTimeFormat));
        sb.Replace(LogLineSeverityEntry, logLevel.ToString());
        sb.Replace(LogLineSourceEntry, _context);
        // The message is inserted last, so any placeholder-like text inside it is left as written.
        sb.Replace(LogLineMessageEntry, message);

        return sb.ToString();
    }


    public bool IsEnabled(LogLevel logLevel)
    {
        return true;
    }

    public IDisposable? BeginScope<TState>(TState state) where TState : notnull
    {
        return null;
    }
}
