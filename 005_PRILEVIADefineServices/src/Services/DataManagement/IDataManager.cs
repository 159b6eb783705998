namespace PRILEVIA.Define.Services.Services.DataManagement;

/// <summary>
/// The shop data store. Sessions share one lock: read sessions run side by side, a write session
/// runs alone; each holds the lock until it is disposed.
/// </summary>
public interface IDataManager : ISingletonResolvableObject
{
    /// <summary>
    /// With useCache false, the caches are dropped and read again through the manager's one
    /// context: rows added since appear, but rows that the context already tracks keep their
    /// values.
    /// </summary>
    IDataReadSession CreateReadSession(bool useCache);

    IDataWriteSession CreateWriteSession();
}
