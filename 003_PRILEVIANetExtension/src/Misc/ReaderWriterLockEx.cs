namespace PRILEVIA.NetExtension.Misc;

/// <summary>
/// Reader/writer lock whose Enter methods return a token; disposing the token releases the lock
/// it took, once.
/// </summary>
public sealed class ReaderWriterLockEx : IDisposable
{
    private readonly ReaderWriterLockSlim _lock = new();

    public IDisposable EnterRead()
    {
        _lock.EnterReadLock();
        return new Token(_lock.ExitReadLock);
    }

    public IDisposable EnterWrite()
    {
        _lock.EnterWriteLock();
        return new Token(_lock.ExitWriteLock);
    }

    public void Dispose()
    {
        _lock.Dispose();
    }

    private sealed class Token : IDisposable
    {
        private Action? _release;

        public Token(Action release)
        {
            _release = release;
        }

        public void Dispose()
        {
            Interlocked.Exchange(ref _release, null)?.Invoke();
        }
    }
}
