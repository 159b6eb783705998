using PRILEVIA.Core.Properties;
using PRILEVIA.NetExtension.Extensions;
using PRILEVIA.NetExtension.Helpers;
using PRILEVIA.NetExtension.Misc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PRILEVIA.Core.Logging.File;

/// <summary>
/// Writes queued log records to one file per day; a timer drains the queue every second, so file
/// writes stay off the logging thread.
/// </summary>
internal sealed class DiskOperationsEngine : IDisposable
{
    /// <summary>
    /// Список папок, по которым уже запущен процесс работы с файлами
    /// </summary>
    private static readonly HashSet<string> _occupiedFolders = new(StringComparer.OrdinalIgnoreCase);
    
    /// <summary>
    /// Интервал для записи данных в файл.
    /// </summary>
    private const int FileOperationsInterval = 1000;

    private readonly string _folder;
    private readonly string _context;
    
    /// <summary>
    /// Дата для которой ведется запись.
    /// </summary>
    private DateTime _today;

    private StreamWriter? _logFileStream;
    private readonly Timer _fileOperationsTimer;
    private readonly object _logFileStreamLock = new();

    /// <summary>
    /// Записи которые нужно добавить в файл.
    /// </summary>
    private readonly Queue<Record> _pendingLogRecords = new();
    
    /// <summary>
    /// Для доступа к <see cref="_pendingLogRecords"/>.
    /// </summary>
    private readonly object _pendingLogRecordsLock = new();
    
    public DiskOperationsEngine(string folder, string context)
    {
        _folder = folder;
        _context = context;

        // Only one engine may exist per folder and context pair. The static set compares keys
        // without regard to case, so "Logs:App" and "logs:app" clash.
        var folderKey = folder + ":" + context; 

        if (_occupiedFolders.Contains(folderKey)) 
            throw new InvalidOperationException(string.Format(Resources.DiskOperationsEngine_Ctor_Disk_Operations_Engine_for_folder_should_not_be_initialized_multiple_times, folderKey));

        _occupiedFolders.Add(folderKey);

        // The first drain runs one interval after construction, then once per interval.
        _fileOperationsTimer = new Timer(_ => ProcessQueue(),
            null,
            dueTime: FileOperationsInterval,
            period: FileOperationsInterval);
    }

    private void OpenFile(DateTime day)
    {
        try
        {
            _today = day;

            var fileName = Path.Combine(_folder, $"{_today:yyyy-MM-dd}.log");
            // The "default" context writes to "2024-05-01.log"; a context "Net" writes to
            // "2024-05-01.Net.log".
            if (_context is not null && _context != "default")
            {
                fileName = Path.Combine(_folder, $"{_today:yyyy-MM-dd}.{_context}.log");
            }

            FileHelper.EnsureFileDirectoryExists(fileName);

            lock (_logFileStreamLock)
            {
                _logFileStream = System.IO.File.AppendText(fileName);
            }
        }
        catch (Exception e)
        {
            LogHelper.WriteError(Resources.DiskOperationsEngine_OpenFile_Cannot_open_log_file, e);
        }
    }

    private void CloseFile()
    {
        lock (_logFileStreamLock)
        {
            if (_logFileStream is not null)
            {
                _logFileStream.Close();
                _logFileStream.Dispose();
                _logFileStream = null;
            }
        }
    }

    private void ProcessQueue()
    {
       
        var count = 0;
        while (true)
        {
            Record record;
            lock (_pendingLogRecordsLock)
            {
                // The queue lock is held only while dequeuing, so Enqueue is never blocked by disk
                // I/O.
                if (!_pendingLogRecords.TryDequeue(out record))
                    break;          
            }

            count++;

            lock (_logFileStreamLock)
            {
                // The file is chosen by the record's own date, so records queued just before
                // midnight and drained after it still go to the earlier day's file. A file that
                // failed to open is tried again only by the drain's first record, so the failure,
                // reported back into this queue, cannot keep the drain going.
                if (record.Timestamp.Date != _today || (_logFileStream is null && count == 1))
                {
                    CloseFile();
                    OpenFile(record.Timestamp.Date);
                }

                _logFileStream?
                    .WriteLine(record.FormattedMessage);
             
            }
        }

        // Flushes once per drain rather than once per line.
        if (count > 0)
        {
            lock (_logFileStreamLock)
                _logFileStream?.Flush();       
        }
    }

    public void Enqueue(DateTime timestamp, string formattedMessage)
    {
        lock (_pendingLogRecordsLock)
        {
            _pendingLogRecords.Enqueue(new Record(timestamp, formattedMessage));
        }
    }

    public void Dispose()
    {
        // The timer is stopped first and a drain it is running is waited for, so that drain cannot
        // reopen the file after CloseFile. Then whatever is still queued is written, so records
        // enqueued before Dispose are not lost.
        using (var timerStopped = new ManualResetEvent(false))
        {
            if (_fileOperationsTimer.Dispose(timerStopped))
                timerStopped.WaitOne();
        }
        ProcessQueue();
        CloseFile();
        // Frees the key so a new engine may be created for the same folder and context.
        _occupiedFolders.Remove(_folder + ":" + _context);
    }
    
    readonly struct Record
    {
        public DateTime Timestamp { get; }
        public string FormattedMessage { get; }

        public Record(DateTime timestamp, string formattedMessage)
        {
            Timestamp = timestamp;
            FormattedMessage = formattedMessage;
        }
    }
}
