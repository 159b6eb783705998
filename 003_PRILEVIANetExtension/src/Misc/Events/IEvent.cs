namespace PRILEVIA.NetExtension.Misc.Events;

/// <summary>
/// The subscriber's side of an event.
/// </summary>
public interface IEvent<T>
{
    void Subscribe(EventHandler<T> handler);
}
