namespace PRILEVIA.Define.Services;

/// <summary>
/// Marks a type that the container resolves.
/// </summary>
public interface IResolvableObject
{
}

/// <summary>
/// Resolved once per resolution scope.
/// </summary>
public interface IScopedResolvableObject : IResolvableObject
{
}

/// <summary>
/// Resolved once per container.
/// </summary>
public interface ISingletonResolvableObject : IResolvableObject
{
}

/// <summary>
/// A type that may be registered more than once; it is resolved with ResolveAll only.
/// </summary>
public interface IMultipleResolveRegistrationSupport
{
}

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

/// <summary>
/// On a singleton's interface: the container resolves it as soon as it is built.
/// </summary>
[AttributeUsage(AttributeTargets.Interface)]
public sealed class AutoStartAttribute : Attribute
{
}

/// <summary>
/// Marks a constructor that the container calls.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor)]
public sealed class UsedByResolverAttribute : Attribute
{
}

/// <summary>
/// Marks a constructor parameter whose service is registered outside this product.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class ExternallyResolvedAttribute : Attribute
{
}
