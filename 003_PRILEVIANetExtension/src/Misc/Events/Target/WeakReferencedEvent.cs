using System.Reflection;

namespace PRILEVIA.NetExtension.Misc.Events.Target;

/// <summary>
/// Event that holds each handler's target weakly, so subscribing does not keep the subscriber
/// alive; a handler whose target was collected is dropped on the next Raise.
/// </summary>
public sealed class WeakReferencedEvent<T> : IEventRaiseable<T>
{
    private readonly List<Subscription> _subscriptions = new();

    public void Subscribe(EventHandler<T> handler)
    {
        lock (_subscriptions)
        {
            foreach (Delegate single in handler.GetInvocationList())
                _subscriptions.Add(new Subscription(single));
        }
    }

    /// <summary>
    /// Handlers are called outside the lock, in the order they subscribed.
    /// </summary>
    public void Raise(object sender, T args)
    {
        EventHandler<T>?[] handlers;
        lock (_subscriptions)
        {
            handlers = _subscriptions.Select(x => x.GetHandler()).ToArray();
            for (int i = handlers.Length - 1; i >= 0; i--)
            {
                if (handlers[i] == null)
                    _subscriptions.RemoveAt(i);
            }
        }

        foreach (EventHandler<T>? handler in handlers)
            handler?.Invoke(sender, args);
    }

    private sealed class Subscription
    {
        private readonly MethodInfo _method;

        // Null for a static handler, which has no target to lose.
        private readonly WeakReference<object>? _target;

        public Subscription(Delegate handler)
        {
            _method = handler.Method;
            if (handler.Target != null)
                _target = new WeakReference<object>(handler.Target);
        }

        public EventHandler<T>? GetHandler()
        {
            if (_target == null)
                return (EventHandler<T>)Delegate.CreateDelegate(typeof(EventHandler<T>), _method);

            return _target.TryGetTarget(out var target) ? (EventHandler<T>)Delegate.CreateDelegate(typeof(EventHandler<T>), target, _method) : null;
        }
    }
}
