/*
 * AutoStart singleton contract served by the always-throwing FailingAutoStartService in tests.
 */
using PRILEVIA.Define.Services;

namespace PRILEVIA.Tests;

[AutoStart]
public interface IFailingAutoStartService : ISingletonResolvableObject
{
}
