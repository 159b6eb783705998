/*
 * Contract that accepts several registrations, resolved together through ResolveAll.
 */
using PRILEVIA.Define.Services;

namespace PRILEVIA.Tests;

public interface IPlugin : IMultipleResolveRegistrationSupport
{
}
