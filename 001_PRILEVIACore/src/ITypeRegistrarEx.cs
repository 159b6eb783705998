/*
 * Adds to ITypeRegistrar a method that queues per-assembly registration callbacks.
 */
using System;
using PRILEVIA.Define.Services.Services.Resolver;

namespace PRILEVIA.Core;

public interface ITypeRegistrarEx : ITypeRegistrar
{
    void AddAssemblyUnitInitializer(Action<ITypeRegistrar> registration);
}
