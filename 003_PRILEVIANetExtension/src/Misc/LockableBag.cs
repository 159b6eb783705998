namespace PRILEVIA.NetExtension.Misc;

/// <summary>
/// Holds a value that is only reached under a lock.
/// </summary>
public sealed class LockableBag<T>
{
    private readonly T _value;
    private readonly object _lock = new();

    public LockableBag(T value)
    {
        _value = value;
    }

    public TRes Execute<TRes>(Func<T, TRes> func)
    {
        lock (_lock)
        {
            return func(_value);
        }
    }
}
