/*
 * Second IPlugin implementation, registered per object in the multi-registration test.
 */
namespace PRILEVIA.Tests;

public sealed class PluginB : IPlugin
{
}
