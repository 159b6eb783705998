/*
 * Stores named settings as strings in the database and serves them from an in-memory cache that is
 * filled in full on first use. SetValue turns a value into text, updates the cache under a lock,
 * queues the changed entry and wakes a background writer thread started on the first write. That
 * thread saves queued entries in batches through its own database context. GetValue reads only the
 * cache and converts the text back to the requested type. Dispose cancels the writer and waits up
 * to five seconds for it to drain the queue.
 */
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.Logging;
using PRILEVIA.Define.Services.Services.SettingsStorage;
using PRILEVIA.NetExtension.Extensions;
using PRILEVIA.NetExtension.Helpers;
using PRILEVIA.NetExtension.Misc;
using PRILEVIA.Services.DataManagement.DbContext;
using PRILEVIA.Services.DataManagement.Objects;

namespace PRILEVIA.Services.DataManagement;

internal sealed class SettingsStorage : DisposableObject, ISettingsStorage
{
    /// <summary>
    /// A cache entry; the writer copies its name and value into separate Property rows, so cache
    /// objects are never attached to a database context.
    /// </summary>
    private sealed class CachedProperty : Property
    {
        public CachedProperty(string name, string value)
            : base(name, value)
        {
        }
    }
    [UsedByResolver]
    public SettingsStorage(IApplicationContext applicationContext, ILogService logService)
    {
        _applicationContext = applicationContext;
    }

    private void LoadSettingsIfNeeded()
    {
        // The lock makes concurrent first calls load only once; later calls return at the null
        // check.
        lock (_propertiesLock)
        {
            if (_properties != null) return;
            using var context = new MainDbContext(_applicationContext);
            // The cache is assigned only once it is full, so a load that throws is tried again on
            // the next call.
            var properties = new Dictionary<string, CachedProperty>();
            foreach (var property in context.Properties)
                properties.Add(property.Name, new CachedProperty(property.Name, property.Value));
            _properties = properties;
        }
    }

    /// <summary>
    /// Body of the writer thread. It keeps one context for its whole life, so rows found or added
    /// earlier stay tracked across batches until a save fails.
    /// </summary>
    private void ProcessingEventThreadFunc()
    {
        using var context = new MainDbContext(_applicationContext);

        // After cancellation the loop still runs until the queue is empty, so values set just
        // before Dispose reach the database.
        while (!_processingThreadCancellationToken.IsCancellationRequested || _updateQueue.Count > 0)
        {
            // Waits up to 100 ms for a signal. After a timeout the loop goes on only when
            // cancellation is requested, so shutdown drains the queue without needing a signal.
            if (!_processingUpdatesTrigger.WaitOne(100) && !_processingThreadCancellationToken.IsCancellationRequested) continue;

            // The short pause lets more SetValue calls queue up, so they are saved together in one
            // batch.
            Thread.Sleep(50);

            // Clone queue in atomic block
            List<CachedProperty> updates;
            lock (_updateQueueLock)
            {
                // Swapping in a fresh list lets SetValue keep adding entries while this batch is
                // being saved.
                updates = _updateQueue;
                _updateQueue = new List<CachedProperty>();
            }

            if (!updates.Any()) continue;

            try
            {
                // If the same entry was queued twice, the first pass adds or updates the row and
                // the second finds the now-tracked row and sets the same value again.
                foreach (var property in updates)
                {
                    // Find searches by primary key, so Name acts as the key, and it also sees rows
                    // this context added or loaded in earlier batches.
                    var entity = context.Properties.Find(property.Name);
                    if (entity == null)
                    {
                        var newEntity = new Property(property.Name, property.Value);
                        context.Properties.Add(newEntity);
                    }
                    else
                        entity.Value = property.Value;
                }
                    
                // One SaveChanges covers the whole batch, so an error in any entry fails them all.
                context.SaveChanges();
            }
            catch (Exception ex)
            {
                // A failed save is logged and its changes are dropped from the context, so later
                // batches can still be saved. Its values are not queued again, so the cache can
                // hold values the database lacks.
                context.ChangeTracker.Clear();
                WorkspaceLogger.Error(ex);
            }
        }
    }

    private TypeConverter? TryGetTypeConverter(Type type)
    {
        // Converters are cached per type, including a null entry for a type with no usable
        // converter, so the reflection lookup runs once per type.
        return _cachedTypeConverters.Execute(converters =>
                                             {
                                                 if (!converters.TryGetValue(type, out var typeConverter))
                                                 {
                                                     var typeConverterAttribute = type.GetCustomAttribute<TypeConverterAttribute>();
                                                     if (typeConverterAttribute?.ConverterTypeName is not null)
                                                     {
                                                         typeConverter = (TypeConverter)Activator.CreateInstance(TypeHelper.GetTypeFromName(typeConverterAttribute.ConverterTypeName).GetValueOrThrow()).GetValueOrThrow();
                                                         // A converter that cannot produce a string is cached
                                                         // as null, so values of that type fall through to
                                                         // the other formats.
                                                         if (!typeConverter.CanConvertTo(null, typeof(string))) typeConverter = null;
                                                     }
                                                     converters.Add(type, typeConverter);
                                                 }

                                                 return typeConverter;
                                             });
    }

    public void SetValue(string propertyName, object? value)
    {
        CheckIsNotDisposed();
        LoadSettingsIfNeeded();

        // Formats are tried in order: type converter, enum name, raw string, invariant double,
        // then JSON. For example, 1.5 becomes "1.5" in any culture, the string a stays a rather
        // than the quoted JSON form, and null stays null.
        string? jsonValue = null;
        if (value != null)
        {
            var typeConverter = TryGetTypeConverter(value.GetType());
            if (typeConverter != null)
                jsonValue = (string?)typeConverter.ConvertTo(null, CultureInfo.InvariantCulture, value, typeof(string));
            else
            {
                var enumeration = value as Enum;
                if (enumeration != null)
                    jsonValue = enumeration.ToString();
                else
                {
                    var str = value as string;
                    if (str != null)
                        jsonValue = str;
                    else if (value is double dbl)
                        jsonValue = dbl.ToString(CultureInfo.InvariantCulture);
                    else
                        jsonValue = JsonSerializer.Serialize(value);
                }
            }
        }

        CachedProperty cachedProperty;
        lock (_propertiesLock)
        {
            _properties.AssertNoNull();
            if (_properties!.TryGetValue(propertyName, out var foundValue))
            {
                // An unchanged text value returns here, so nothing is queued and the writer is not
                // woken.
                if (jsonValue == foundValue.Value)
                    return;
                // The cached object is changed in place, so an entry that is queued but not yet
                // taken by the writer will carry this newest value.
                foundValue.Value = jsonValue;
                cachedProperty = foundValue;
            }
            else
            {
                cachedProperty = new CachedProperty(propertyName, jsonValue);
                _properties.Add(propertyName, cachedProperty);
            }
        }

        lock (_updateQueueLock)
            _updateQueue.Add(cachedProperty);

        lock (_processingUpdatesThreadLock)
        {
            // The writer thread and the token its loop checks are created on the first write; the
            // token is assigned before Start, so the loop reads the live token.
            CheckIsNotDisposed();
            if (_processingUpdatesThread == null)
            {
                _processingUpdatesThread = ThreadHelper.CreateWithSafeRun(ProcessingEventThreadFunc, $"Main processing thread of {GetType().Name}", true);
                _cancellationTokenSource = new CancellationTokenSource();
                _processingThreadCancellationToken = _cancellationTokenSource.Token;
                _processingUpdatesThread?.Start();
            }
        }

        // Several signals before the writer wakes collapse into one wake-up of the AutoResetEvent;
        // the writer then takes every queued entry at once.
        _processingUpdatesTrigger.Set();
    }

    public bool GetValue(string propertyName, Type type, out object? result)
    {
        CheckIsNotDisposed();
        LoadSettingsIfNeeded();

        result = null;
        string? jsonValue;
        lock (_propertiesLock)
        {
            // A name that is missing gives false; a stored null gives true with a null result.
            if (!_properties.GetValueOrThrow().TryGetValue(propertyName, out var property))
                return false;

            jsonValue = property.Value;
            if (jsonValue == null)
            {
                result = null;
                return true;
            }
        }

        try
        {
            var typeConverter = TryGetTypeConverter(type);
            if (typeConverter != null)
                result = typeConverter.ConvertFrom(null, CultureInfo.InvariantCulture, jsonValue);
            else if (type.IsEnum)
                return Enum.TryParse(type, jsonValue, true, out result);
            else if (type == typeof(double)) // because serialization do not preserve format, we must use custom serialization
            {
                // Any number style in invariant culture is accepted: "1.5" gives 1.5, while "abc"
                // gives false.
                if (double.TryParse(jsonValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var res))
                {
                    result = res;
                    return true;
                }

                return false;
            }
            else if (type == typeof(string)) // string should be returned without "
            {
                result = jsonValue;
                return true;
            }
            else
                result = JsonSerializer.Deserialize(jsonValue, type);

            return true;
        }
        catch (Exception ex)
        {
            WorkspaceLogger.Error(ex);
        }

        return false;
    }

    protected override void Dispose(bool disposing)
    {
        // The empty lock waits until any SetValue that is starting the writer thread has left its
        // block.
        lock (_processingUpdatesThreadLock)
        {
        }

        var processingUpdatesThread = _processingUpdatesThread;
        if (processingUpdatesThread is
            {
                IsAlive: true,
            })
        {
            var cancellationTokenSource = _cancellationTokenSource;
            // Cancelling lets the loop finish draining the queue; Join waits at most 5000 ms, and
            // a timeout is only logged.
            if (cancellationTokenSource is { IsCancellationRequested: false })
            {
                try
                {
                    _cancellationTokenSource!.Cancel();
                    if (!_processingUpdatesThread!.Join(5000))
                        WorkspaceLogger.Error("Cannot stop processing queue");
                }
                catch
                {
                    // do nothing
                }
            }
        }

        _cancellationTokenSource?.Dispose();
        _processingUpdatesTrigger.Dispose();
    }

    private readonly IApplicationContext _applicationContext;
    private Thread? _processingUpdatesThread;
    private readonly object _processingUpdatesThreadLock = new();
    private readonly AutoResetEvent _processingUpdatesTrigger = new(false);
    private CancellationTokenSource? _cancellationTokenSource;
    private CancellationToken _processingThreadCancellationToken;

    private readonly object _propertiesLock = new();
    /// <summary>
    /// Null until the first successful LoadSettingsIfNeeded; it is read and written under
    /// _propertiesLock.
    /// </summary>
    private Dictionary<string, CachedProperty>? _properties;

    /// <summary>
    /// The writer replaces this list rather than clearing it; the swap and every add are done under
    /// _updateQueueLock.
    /// </summary>
    private List<CachedProperty> _updateQueue = new();
    private readonly object _updateQueueLock = new();

    /// <summary>
    /// Maps each type already checked to its converter, or to null when the type has none that can
    /// convert to string.
    /// </summary>
    private readonly LockableBag<Dictionary<Type, TypeConverter>> _cachedTypeConverters = new(new Dictionary<Type, TypeConverter>());
}
