/*
 * Lets a test add its own type registrations to the example core: Create parks the callback in a
 * per-thread static, and RegisterTypes calls it after the base registrations.
 */
using PRILEVIA.Core;
using PRILEVIA.Example;

namespace PRILEVIA.Tests;

/// <summary>
/// The example's core with extra registrations of a test.
/// </summary>
public sealed class ExtendedCore : ExampleCore
{
    [ThreadStatic]
    private static Action<ITypeRegistrarEx>? _extraRegistrations;

    private ExtendedCore(ExampleContext context, Action<string>? logOutput)
        : base(context, logOutput)
    {
    }

    public static ExtendedCore Create(ExampleContext context, Action<ITypeRegistrarEx> extraRegistrations, Action<string>? logOutput = null)
    {
        _extraRegistrations = extraRegistrations;
        try
        {
            return new ExtendedCore(context, logOutput);
        }
        finally
        {
            // Cleared even when construction throws, so a later core built on this thread gets no
            // stale registrations.
            _extraRegistrations = null;
        }
    }

    protected override void RegisterTypes(ITypeRegistrarEx typeRegistrar, ExampleContext applicationContext)
    {
        base.RegisterTypes(typeRegistrar, applicationContext);
        _extraRegistrations?.Invoke(typeRegistrar);
    }
}
