/*
 * Hands out file loggers cached per category, each paired with its own DiskOperationsEngine that
 * writes into the shared folder. The engines are disposed when the provider is disposed.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using PRILEVIA.NetExtension.Extensions;

namespace PRILEVIA.Core.Logging.File;

internal sealed class FileLoggerProvider : ILoggerProvider
{
    private class Item :
        IDisposable
    {
        public FileLogger FileLogger { get; }
        public DiskOperationsEngine DiskOperationsEngine { get; }

        public Item(FileLogger fileLogger, DiskOperationsEngine diskOperationsEngine)
        {
            FileLogger = fileLogger;
            DiskOperationsEngine = diskOperationsEngine;
        }

        /// <summary>
        /// Only the engine needs disposing; the logger holds nothing of its own to release.
        /// </summary>
        public void Dispose()
        {
            DiskOperationsEngine.Dispose();
        }
    }

    private readonly string _folder;

    private readonly ConcurrentDictionary<string, Item> _loggers =
        new();

    public FileLoggerProvider(string folder)
    {
        _folder = folder;
    }

    public void Dispose()
    {
        // Disposing each engine writes its remaining queued records before the file is closed.
        _loggers.ForEach(x => x.Value.Dispose());
        _loggers.Clear();
    }

    public ILogger CreateLogger(string categoryName)
    {
        var logger = _loggers.GetOrAdd(categoryName, _ =>
        {
            var engine = new DiskOperationsEngine(_folder, categoryName);

            return new Item(new FileLogger(engine, categoryName), engine);
        });

        // Later requests for the same category return the cached logger.
        return logger.FileLogger;
    }
}
