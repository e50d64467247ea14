/*
 * Holds six per-user values in ApplicationSettingsBase: four port line codes (Baud, Bit, Parity,
 * Stop), a Mode byte and a BindName string. Each value falls back to its DefaultSettingValue until
 * one is stored. Code reaches them through the static Default instance. Each property reads or
 * writes the base indexer under its own name, so changes stay in memory until Save is called on
 * that instance.
 */
namespace SeltaVia.Setting {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.10.0.0")]
    internal sealed partial class ZLA0811 : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Created once, when the class is first used, and shared by the whole process;
        /// Synchronized marks it for thread-safe access to its values.
        /// </summary>
        private static ZLA0811 defaultInstance = ((ZLA0811)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ZLA0811())));
        
        public static ZLA0811 Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte Baud {
            get {
                // The indexer returns object, so this unboxes; the settings system converts the
                // default text "3" to byte before it reaches here.
                return ((byte)(this["Baud"]));
            }
            set {
                // Only the in-memory value changes here; nothing reaches the user configuration
                // until Save is called.
                this["Baud"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte Bit {
            get {
                return ((byte)(this["Bit"]));
            }
            set {
                this["Bit"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte Parity {
            get {
                return ((byte)(this["Parity"]));
            }
            set {
                this["Parity"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte Stop {
            get {
                return ((byte)(this["Stop"]));
            }
            set {
                this["Stop"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte Mode {
            get {
                return ((byte)(this["Mode"]));
            }
            set {
                this["Mode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BindName {
            get {
                return ((string)(this["BindName"]));
            }
            set {
                this["BindName"] = value;
            }
        }
    }
}
