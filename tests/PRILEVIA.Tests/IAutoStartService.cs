/*
 * Singleton contract marked AutoStart; registering it per object is refused.
 */
using PRILEVIA.Define.Services;

namespace PRILEVIA.Tests;

[AutoStart]
public interface IAutoStartService : ISingletonResolvableObject
{
}
