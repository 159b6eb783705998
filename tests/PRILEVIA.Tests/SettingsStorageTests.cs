/*
 * Tests the settings storage that the example core resolves, backed by SQLite in a test folder.
 * Values written through one core are read by a new core on the same folder, so persistence and
 * type conversion are checked across a full dispose. MainDbContext is opened beside the storage to
 * change the database under it: a trigger refuses one insert and a table rename breaks a load.
 */
using System.ComponentModel;
using System.Globalization;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.Define.Services.Services.SettingsStorage;
using Microsoft.Data.Sqlite;
using PRILEVIA.Example;
using PRILEVIA.Services.DataManagement.DbContext;

namespace PRILEVIA.Tests;

public class SettingsStorageTests
{
    [Fact]
    public void ValuesSetThroughOneCoreAreReadBackByTheNextOnTheSameFolder()
    {
        using var folder = new TestFolder();
        using (var core = new ExampleCore(folder.CreateContext()))
        {
            var settings = core.RootTypeResolver.Resolve<ISettingsStorage>();
            settings.SetValue("Text", "plain \"text\"");
            settings.SetValue("Double", 1.25);
            settings.SetValue("Enum", DayOfWeek.Friday);
            settings.SetValue("Converted", new Temperature(21.5));
            settings.SetValue("Json", new Box("crate", 3));
            // A null value reads back as null for the requested type, with GetValue still
            // returning true.
            settings.SetValue("Null", null);
            settings.SetValue("Changed", 1);
            // Setting a name twice keeps only the last value, 2.
            settings.SetValue("Changed", 2);
        }

        using var next = new ExampleCore(folder.CreateContext());
        var storage = next.RootTypeResolver.Resolve<ISettingsStorage>();
        Assert.Equal("plain \"text\"", Read(storage, "Text", typeof(string)));
        Assert.Equal(1.25, Read(storage, "Double", typeof(double)));
        Assert.Equal(DayOfWeek.Friday, Read(storage, "Enum", typeof(DayOfWeek)));
        Assert.Equal(new Temperature(21.5), Read(storage, "Converted", typeof(Temperature)));
        Assert.Equal(new Box("crate", 3), Read(storage, "Json", typeof(Box)));
        Assert.Null(Read(storage, "Null", typeof(Box)));
        Assert.Equal(2, Read(storage, "Changed", typeof(int)));
    }

    [Fact]
    public void UnknownNameOrUnconvertibleValueGivesFalse()
    {
        using var folder = new TestFolder();
        using var core = new ExampleCore(folder.CreateContext());
        var settings = core.RootTypeResolver.Resolve<ISettingsStorage>();
        settings.SetValue("Word", "abc");

        Assert.False(settings.GetValue("Missing", typeof(string), out _));
        // Stored text that does not parse as the requested type gives false rather than throwing;
        // for Temperature the converter's double.Parse cannot read 'abc'.
        Assert.False(settings.GetValue("Word", typeof(double), out _));
        Assert.False(settings.GetValue("Word", typeof(DayOfWeek), out _));
        Assert.False(settings.GetValue("Word", typeof(int), out _));
        Assert.False(settings.GetValue("Word", typeof(Temperature), out _));
    }

    [Fact]
    public void ValueSetAfterARefusedSaveIsStillWritten()
    {
        using var folder = new TestFolder();
        using (var context = new MainDbContext(folder.CreateContext()))
            context.ExecuteCommand("CREATE TRIGGER RefuseBad BEFORE INSERT ON Property WHEN NEW.Name = 'Bad' BEGIN SELECT RAISE(ABORT, 'refused'); END");
        using var refused = new ManualResetEventSlim();
        // The line callback signals when an Error line is logged, which marks the refused save.
        using (var core = new ExampleCore(folder.CreateContext(), line => { if (line.Contains("|Error|")) refused.Set(); }))
        {
            var settings = core.RootTypeResolver.Resolve<ISettingsStorage>();
            settings.SetValue("Bad", "value");
            // Waiting for the error makes sure Good is set only after the refused save.
            Assert.True(refused.Wait(10000));
            settings.SetValue("Good", "value");
        }

        using var next = new ExampleCore(folder.CreateContext());
        Assert.Equal("value", Read(next.RootTypeResolver.Resolve<ISettingsStorage>(), "Good", typeof(string)));
    }

    [Fact]
    public void SettingsAreLoadedAgainAfterAFailedFirstLoad()
    {
        using var folder = new TestFolder();
        using (var core = new ExampleCore(folder.CreateContext()))
            core.RootTypeResolver.Resolve<ISettingsStorage>().SetValue("Kept", "value");

        using var next = new ExampleCore(folder.CreateContext());
        var settings = next.RootTypeResolver.Resolve<ISettingsStorage>();
        using (var context = new MainDbContext(folder.CreateContext()))
        {
            context.ExecuteCommand("ALTER TABLE Property RENAME TO Hidden");
            // With the table renamed, the load's SQLite error comes out of GetValue.
            Assert.ThrowsAny<SqliteException>(() => settings.GetValue("Kept", typeof(string), out _));
            context.ExecuteCommand("ALTER TABLE Hidden RENAME TO Property");
        }

        // Once the table is back, the same storage loads again and finds the value.
        Assert.Equal("value", Read(settings, "Kept", typeof(string)));
    }

    [Fact]
    public void DisposedStorageRefusesSetAndGet()
    {
        using var folder = new TestFolder();
        var core = new ExampleCore(folder.CreateContext());
        var settings = core.RootTypeResolver.Resolve<ISettingsStorage>();
        // Disposing the core also ends the resolved storage, so both calls below throw.
        core.Dispose();

        Assert.Throws<ObjectDisposedException>(() => settings.SetValue("Name", "value"));
        Assert.Throws<ObjectDisposedException>(() => settings.GetValue("Name", typeof(string), out _));
    }

    /// <summary>
    /// Asserts GetValue succeeded, naming the setting in the failure message, and returns the
    /// value.
    /// </summary>
    private static object? Read(ISettingsStorage storage, string name, Type type)
    {
        Assert.True(storage.GetValue(name, type, out var value), name);
        return value;
    }

    /// <summary>
    /// Record with no converter, used to check storage of a plain composite value.
    /// </summary>
    public sealed record Box(string Name, int Size);

    [TypeConverter(typeof(TemperatureConverter))]
    public sealed record Temperature(double Degrees);

    /// <summary>
    /// Writes Temperature as its degrees plus ' C' and parses that back, both with the given
    /// culture; e.g. 21.5 with the invariant culture gives '21.5 C'.
    /// </summary>
    public sealed class TemperatureConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType) => destinationType == typeof(string);

        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType) =>
            ((Temperature)value!).Degrees.ToString(culture) + " C";

        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value) =>
            new Temperature(double.Parse(((string)value).Replace(" C", ""), culture));
    }
}
