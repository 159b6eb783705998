using PRILEVIA.Core;
using PRILEVIA.Example;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRILEVIA.Tests;

/// <summary>
/// A temporary folder of one test, removed when the test ends.
/// </summary>
public sealed class TestFolder : IDisposable
{
    public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prilevia-tests", Guid.NewGuid().ToString("N"));

    public ExampleContext CreateContext() => new(Path);

    public void Dispose()
    {
        if (Directory.Exists(Path))
            Directory.Delete(Path, true);
    }
}

/// <summary>
/// The example's core with extra registrations of a test.
/// </summary>
public sealed class ExtendedCore : ExampleCore
{
    [ThreadStatic]
    private static Action<ITypeRegistrarEx>? _extraRegistrations;

    private ExtendedCore(ExampleContext context, Action<string>? logOutput)
        : base(context, logOutput)
    {
    }

    public static ExtendedCore Create(ExampleContext context, Action<ITypeRegistrarEx> extraRegistrations, Action<string>? logOutput = null)
    {
        _extraRegistrations = extraRegistrations;
        try
        {
            return new ExtendedCore(context, logOutput);
        }
        finally
        {
            _extraRegistrations = null;
        }
    }

    protected override void RegisterTypes(ITypeRegistrarEx typeRegistrar, ExampleContext applicationContext)
    {
        base.RegisterTypes(typeRegistrar, applicationContext);
        _extraRegistrations?.Invoke(typeRegistrar);
    }
}
