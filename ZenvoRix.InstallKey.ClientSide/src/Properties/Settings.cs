/*
 * Exposes one application-scoped setting, the address of the validator web service, through a
 * single shared settings instance that every caller reaches via Default.
 */
namespace ZenvoRix.InstallKey.ClientSide.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the one instance so that concurrent access to its settings is
        /// serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/ZenvoRix.InstallKey.BusinessService/Validator.asmx")]
        public string ZenvoRix_InstallKey_ClientSide_InstallKeyValidator_Validator {
            get {
                // The value comes from the application configuration, or the default attribute
                // value when none is configured; it has no setter because application-scoped
                // settings are read-only at run time.
                return ((string)(this["ZenvoRix_InstallKey_ClientSide_InstallKeyValidator_Validator"]));
            }
        }
    }
}
