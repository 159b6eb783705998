namespace PRILEVIA.NetExtension.Misc.Events;

/// <summary>
/// The subscriber's side of an event.
/// </summary>
public interface IEvent<T>
{
    void Subscribe(EventHandler<T> handler);

    void Unsubscribe(EventHandler<T> handler);
}

/// <summary>
/// The owner's side of an event: it also raises it.
/// </summary>
public interface IEventRaiseable<T> : IEvent<T>
{
    void Raise(object sender, T args);
}
