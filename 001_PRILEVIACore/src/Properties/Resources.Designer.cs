namespace PRILEVIA.Core.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal partial class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PRILEVIA.Core.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Initializer type must be static class.
        /// </summary>
        internal static string BaseCore_AddAssemblyUnitInitializer_Initializer_type_must_be_static_class {
            get {
                return ResourceManager.GetString("BaseCore_AddAssemblyUnitInitializer_Initializer_type_must_be_static_class", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Method must be static.
        /// </summary>
        internal static string BaseCore_AddAssemblyUnitInitializer_Method_must_be_static {
            get {
                return ResourceManager.GetString("BaseCore_AddAssemblyUnitInitializer_Method_must_be_static", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Workspace cannot be created implicitly.
        /// </summary>
        internal static string BaseCore_Initialize_Workspace_cannot_be_created_implicitly {
            get {
                return ResourceManager.GetString("BaseCore_Initialize_Workspace_cannot_be_created_implicitly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Multiple incompatible interfaces autostart in module &quot;{0}&quot;. Interface &quot;{1}&quot; cannot be used as autostart interface.
        /// </summary>
        internal static string BuildVerifier_CheckAssembly_MultipleAutostartIncompatibility {
            get {
                return ResourceManager.GetString("BuildVerifier_CheckAssembly_MultipleAutostartIncompatibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Incorrect module design. Cannot find type &quot;{0}&quot; in module &quot;{1}&quot; that implements IPrismModuleDescriptor&lt;{2}&gt;.
        /// </summary>
        internal static string BuildVerifier_CheckAssemblyConformsPrismConcept_Incorrect_module_design {
            get {
                return ResourceManager.GetString("BuildVerifier_CheckAssemblyConformsPrismConcept_Incorrect_module_design", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Disk Operations Engine for folder &quot;{0}&quot; should not be initialized multiple times..
        /// </summary>
        internal static string DiskOperationsEngine_Ctor_Disk_Operations_Engine_for_folder_should_not_be_initialized_multiple_times {
            get {
                return ResourceManager.GetString("DiskOperationsEngine_Ctor_Disk_Operations_Engine_for_folder_should_not_be_initialized_m" +
                        "ultiple_times", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cannot open log file.
        /// </summary>
        internal static string DiskOperationsEngine_OpenFile_Cannot_open_log_file {
            get {
                return ResourceManager.GetString("DiskOperationsEngine_OpenFile_Cannot_open_log_file", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service is already disposed.
        /// </summary>
        internal static string ResolveService_CheckIsNotDisposed_Service_is_already_disposed {
            get {
                return ResourceManager.GetString("ResolveService_CheckIsNotDisposed_Service_is_already_disposed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service provider is already built.
        /// </summary>
        internal static string ResolveService_CheckServiceProviderIsNotBuiltYet_Service_provider_is_already_built {
            get {
                return ResourceManager.GetString("ResolveService_CheckServiceProviderIsNotBuiltYet_Service_provider_is_already_built", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Type &lt;{0}&gt; is already registered. Have you forgotten to implement &lt;{1}&gt;?.
        /// </summary>
        internal static string ResolveService_CheckTypeIsNotRegisteredYet_Type_is_already_registered {
            get {
                return ResourceManager.GetString("ResolveService_CheckTypeIsNotRegisteredYet_Type_is_already_registered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Service provider is not built yet..
        /// </summary>
        internal static string ResolveService_GetServiceProvider_Service_provider_is_not_built_yet {
            get {
                return ResourceManager.GetString("ResolveService_GetServiceProvider_Service_provider_is_not_built_yet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Autostart service failed to run.
        /// </summary>
        internal static string ResolveService_Initialize_Autostart_service_failed_to_run {
            get {
                return ResourceManager.GetString("ResolveService_Initialize_Autostart_service_failed_to_run", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cannot find implementation..
        /// </summary>
        internal static string ResolveService_Resolve_Cannot_find_implementation {
            get {
                return ResourceManager.GetString("ResolveService_Resolve_Cannot_find_implementation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified type cannot be resolved in a single mode..
        /// </summary>
        internal static string ResolveService_Resolve_Specified_type_cannot_be_resolved_in_a_single_mode {
            get {
                return ResourceManager.GetString("ResolveService_Resolve_Specified_type_cannot_be_resolved_in_a_single_mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Transient type &quot;{0}&quot; marked for autostart. Transient types are created on-demand and cannot be autostarted..
        /// </summary>
        internal static string ResolveService_TransientTypeAutoStart {
            get {
                return ResourceManager.GetString("ResolveService_TransientTypeAutoStart", resourceCulture);
            }
        }
    }
}
