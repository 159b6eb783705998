using PRILEVIA.Core;
using PRILEVIA.Core.Services;
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.Environment;
using PRILEVIA.Define.Services.Services.Logging;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.Services.DataManagement;
using Environment = PRILEVIA.Core.Services.Environment;

namespace PRILEVIA.Example;

/// <summary>
/// The container as a host builds it: the host's context, logging, the environment and the
/// data-management module. With a log output, log lines go there instead of to files.
/// </summary>
public class ExampleCore : BaseCore<ExampleContext>
{
    public ExampleCore(ExampleContext applicationContext, Action<string>? logOutput = null)
        : base(applicationContext, logOutputFunc: logOutput)
    {
    }

    protected override void RegisterTypes(ITypeRegistrarEx typeRegistrar, ExampleContext applicationContext)
    {
        typeRegistrar.RegisterSingleton<IApplicationContext, ExampleContext>(_ => applicationContext);
        typeRegistrar.RegisterSingleton<ILogService, LogService>();
        typeRegistrar.RegisterSingleton<IEnvironment, Environment>();
        typeRegistrar.AddAssemblyUnitInitializer(Initializer.Add);
    }
}
