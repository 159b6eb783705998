/*
 * Checks in DEBUG builds that an assembly follows the module design rules. Public types must carry
 * an export or XML serialization marker. Types supporting multiple registrations must not also
 * take part in auto-start.
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using PRILEVIA.Core.Properties;
using PRILEVIA.Define.Services;
using PRILEVIA.NetExtension.Attributes.Code;
using PRILEVIA.NetExtension.Extensions;

namespace PRILEVIA.Core
{
	internal static class BuildVerifier
	{
		/// <summary>
		/// Because of Conditional("DEBUG"), calls are dropped from builds without the DEBUG symbol,
		/// and the checks never run there.
		/// </summary>
		[Conditional("DEBUG")]
		public static void CheckAssemblyConformsConcept(Assembly assemblyToCheck, IEnumerable<Type> typesToSkipChecking)
		{
			// A public type is flagged unless it is named Resources, has no namespace, lies in
			// XamlGeneratedNamespace, is listed as skipped, or has ExportedType, XmlRoot, or an
			// XmlElement or XmlAttribute property; a type with no properties at all is flagged
			// too.
			Type[] leakingDataContract = assemblyToCheck.GetExportedTypes()
				.Where(x => x.Name != "Resources" &&
							x.Namespace != null &&
							!x.Namespace.Contains("XamlGeneratedNamespace") &&
							!typesToSkipChecking.Contains(x) &&
							x.GetCustomAttribute<ExportedTypeAttribute>() == null &&
							x.GetCustomAttribute<XmlRootAttribute>() == null &&
							x.GetProperties().All(y => y.GetCustomAttribute<XmlElementAttribute>() == null &&
														y.GetCustomAttribute<XmlAttributeAttribute>() == null))
				.ToArray();
			if (leakingDataContract.Any())
			{
				throw new InvalidOperationException(String.Format(Resources.BuildVerifier_CheckAssemblyConformsPrismConcept_Incorrect_module_design, assemblyToCheck,
					String.Join(", ", leakingDataContract.Select(x => x.Name))));
			}

			foreach (Type type in assemblyToCheck.GetTypes())
			{
				if (!type.IsTypeOrDerivedType<IMultipleResolveRegistrationSupport>())
				{
					continue;
				}

				// The three base resolution interfaces are excluded, so only a further interface
				// marked AutoStart triggers the error.
				Type? autostartedInterface = type.GetInterfaces()
					.Where(x => x != typeof(IMultipleResolveRegistrationSupport) && x != typeof(IScopedResolvableObject) && x != typeof(IResolvableObject))
					.FirstOrDefault(x => x.GetCustomAttribute<AutoStartAttribute>() != null);
				if (autostartedInterface != null)
				{
					throw new InvalidOperationException(String.Format(Resources.BuildVerifier_CheckAssembly_MultipleAutostartIncompatibility, autostartedInterface));
				}
			}
		}
	}
}
