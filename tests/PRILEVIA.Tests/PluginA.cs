/*
 * First IPlugin implementation; ResolveAll is expected to list it before PluginB.
 */
namespace PRILEVIA.Tests;

public sealed class PluginA : IPlugin
{
}
