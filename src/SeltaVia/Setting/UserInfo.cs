/*
 * Keeps two per-user string settings, Username and Password, in the ApplicationSettingsBase user
 * store, and both start as empty strings. Every caller shares the single instance exposed by
 * Default. Assigned values live only in memory until Save is called.
 */
namespace SeltaVia.Setting {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.10.0.0")]
    internal sealed partial class UserInfo : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized. Every
        /// reader of Default gets this same object, so a value set in one place is seen everywhere.
        /// </summary>
        private static UserInfo defaultInstance = ((UserInfo)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new UserInfo())));
        
        public static UserInfo Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Username {
            get {
                return ((string)(this["Username"]));
            }
            set {
                this["Username"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Password {
            get {
                // The value is returned exactly as it was assigned. LteQueryVM stores a
                // DPAPI-protected Base64 string here, except in ClearLoginInfo, which stores an
                // empty string.
                return ((string)(this["Password"]));
            }
            set {
                this["Password"] = value;
            }
        }
    }
}
