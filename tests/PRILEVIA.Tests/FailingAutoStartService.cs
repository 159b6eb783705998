/*
 * Singleton whose constructor always throws, to test auto-start failure reporting.
 */
namespace PRILEVIA.Tests;

public sealed class FailingAutoStartService : IFailingAutoStartService
{
    public FailingAutoStartService()
    {
        throw new InvalidOperationException("cannot start");
    }
}
