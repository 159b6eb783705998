/*
 * Starts auto-start services by resolving every registered type that is marked AutoStart and is
 * assignable to T. Failures go to the error handler when one is given.
 */
using System.Reflection;
using PRILEVIA.Define.Services;
using PRILEVIA.Define.Services.Services.Resolver;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Extensions;

namespace PRILEVIA.Core.Services
{
	[ExportedType]
	public static class ResolveHelper
	{
		public static void AutoStartServices<T>(ITypeResolver typeResolver, Action<Type, Exception> errorHandler) where T : IResolvableObject
		{
			// ReSharper disable once ForCanBeConvertedToForeach
			IReadOnlyList<Type> list = typeResolver.GetAllRegisteredTypes().ToList();
			// The registered types are first copied into a list, so resolving services during the
			// loop cannot change the sequence being walked.
			for (int i = 0; i < list.Count; i++)
			{
				Type type = list[i];
				if (!type.GetCustomAttribute(typeof(AutoStartAttribute)).IsNull())
				{
					try
					{
						// Only the type's own AutoStart attribute is checked above, and resolving
						// is what creates the instance.
						if (type.IsTypeOrDerivedType(typeof(T)))
						{
							// Singleton is just resolved, this is very ugly, but it does job
							typeResolver.Resolve(type);
						}
					}
					catch (Exception exception)
					{
						// With a null handler, the first failure is rethrown and the remaining
						// types are not started.
						if (errorHandler != null)
						{
							errorHandler(type, exception);
						}
						else
						{
							throw;
						}
					}
				}
			}
		}
	}
}
