namespace PRILEVIA.NetExtension.Misc;

/// <summary>
/// Base of disposable services: Dispose runs Dispose(true) once, after IsDisposed is already set,
/// so work started concurrently can see the flag while the object shuts down.
/// </summary>
public abstract class DisposableObject : IDisposable
{
    private int _disposed;

    public bool IsDisposed => Volatile.Read(ref _disposed) != 0;

    public void Dispose()
    {
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
            return;

        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected void CheckIsNotDisposed()
    {
        if (IsDisposed)
            throw new ObjectDisposedException(GetType().Name);
    }

    protected virtual void Dispose(bool disposing)
    {
    }
}
