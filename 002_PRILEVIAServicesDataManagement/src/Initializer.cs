/*
 * Registers the data-management services with the type registrar: the settings storage as a plain
 * singleton, and the data manager as a singleton built by a factory that resolves its
 * dependencies.
 */
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.DataManagement;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.Define.Services.Services.SettingsStorage;
using PRILEVIA.Services.DataManagement.DataCenter;
using PRILEVIA.Services.DataManagement.DbContext;

namespace PRILEVIA.Services.DataManagement;

[ExportedType]
public static class Initializer
{
    public static void Add(this ITypeRegistrar container)
    {
        container.RegisterSingleton<ISettingsStorage, SettingsStorage>();
        // The factory passes a new MainDbContext, built from the resolved application context, and
        // the resolved environment into the DataManager constructor.
        container.RegisterSingleton<IDataManager, DataManager>(r => new DataManager(
            new MainDbContext(r.Resolve<IApplicationContext>()),
            r.Resolve<PRILEVIA.Define.Services.Services.Environment.IEnvironment>()));
    }
}
