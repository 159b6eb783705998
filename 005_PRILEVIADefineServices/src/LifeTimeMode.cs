namespace PRILEVIA.Define.Services;

/// <summary>
/// Lifetimes of a registration.
/// </summary>
public enum LifeTimeMode
{
    /// <summary>
    /// A new instance for every resolution.
    /// </summary>
    PerObject,

    /// <summary>
    /// One instance for the container.
    /// </summary>
    SingleInstance,

    /// <summary>
    /// One instance for each resolution scope.
    /// </summary>
    SinglePerResolutionScope,
}
