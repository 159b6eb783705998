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
