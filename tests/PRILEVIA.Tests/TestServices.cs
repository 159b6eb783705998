using PRILEVIA.Define.Services;

namespace PRILEVIA.Tests;

public interface ITransientService : IResolvableObject
{
}

public interface ISingletonService : ISingletonResolvableObject
{
}

public interface IScopedService : IScopedResolvableObject
{
}

public interface IPlugin : IMultipleResolveRegistrationSupport
{
}

[AutoStart]
public interface IAutoStartService : ISingletonResolvableObject
{
}

[AutoStart]
public interface IFailingAutoStartService : ISingletonResolvableObject
{
}

public sealed class Service : ITransientService, ISingletonService, IScopedService
{
}

public sealed class PluginA : IPlugin
{
}

public sealed class PluginB : IPlugin
{
}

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

public sealed class FailingAutoStartService : IFailingAutoStartService
{
    public FailingAutoStartService()
    {
        throw new InvalidOperationException("cannot start");
    }
}
