namespace PRILEVIA.Define.Services;

/// <summary>
/// Names the container an object belongs to.
/// </summary>
public interface IContainerIdentity
{
    Guid ContainerId { get; }
}
