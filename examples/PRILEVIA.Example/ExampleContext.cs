using PRILEVIA.Define.Services;

namespace PRILEVIA.Example;

/// <summary>
/// The host's part: where logs and the database go, and which container this is.
/// </summary>
public class ExampleContext : IApplicationContext
{
    public ExampleContext(string folder)
    {
        LogFolder = Path.Combine(folder, "Logs");
        DatabaseFolder = Path.Combine(folder, "Database");
    }

    public string LogFolder { get; }

    public string DatabaseFolder { get; }

    public Guid ContainerId { get; } = Guid.NewGuid();
}
