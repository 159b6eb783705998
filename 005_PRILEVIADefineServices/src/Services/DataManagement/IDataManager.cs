namespace PRILEVIA.Define.Services.Services.DataManagement;

/// <summary>
/// The shop data store. Sessions share one lock: read sessions run side by side, a write session
/// runs alone; each holds the lock until it is disposed.
/// </summary>
public interface IDataManager : ISingletonResolvableObject
{
    /// <summary>
    /// With useCache false, cached rows are dropped and read again from the database.
    /// </summary>
    IDataReadSession CreateReadSession(bool useCache);

    IDataWriteSession CreateWriteSession();
}
