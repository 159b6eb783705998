namespace PRILEVIA.NetExtension.Misc.Events;

/// <summary>
/// The owner's side of an event: it also raises it.
/// </summary>
public interface IEventRaiseable<T> : IEvent<T>
{
    void Raise(object sender, T args);
}
