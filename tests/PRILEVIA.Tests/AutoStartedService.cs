using PRILEVIA.Define.Services;

namespace PRILEVIA.Tests;

/// <summary>
/// Records each start, with the context it was started in.
/// </summary>
public sealed class AutoStartedService : IAutoStartService
{
    public static readonly List<IApplicationContext?> Started = new();

    public AutoStartedService(IApplicationContext applicationContext)
    {
        Started.Add(applicationContext);
    }

    public AutoStartedService()
    {
        Started.Add(null);
    }
}
