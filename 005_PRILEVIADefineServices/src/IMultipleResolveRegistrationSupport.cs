namespace PRILEVIA.Define.Services;

/// <summary>
/// A type that may be registered more than once; it is resolved with ResolveAll only.
/// </summary>
public interface IMultipleResolveRegistrationSupport
{
}
