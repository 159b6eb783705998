/*
 * One implementation for all three test contracts, so any lifetime resolves it.
 */
namespace PRILEVIA.Tests;

public sealed class Service : ITransientService, ISingletonService, IScopedService
{
}
