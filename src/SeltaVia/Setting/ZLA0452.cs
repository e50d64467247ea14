/*
 * Holds per-user byte values named Baud, Bit, Parity and Stop for the groups S1 to S4, plus one
 * Add byte for each of them. Callers use the shared Default instance, whose properties read and
 * write the base indexer under keys equal to their own names. Values are loaded on first access,
 * start from the attribute defaults, and reach disk for the current user only when Save is called
 * on Default. Values are grouped under this class's full name, so its keys do not share values
 * with the same keys in other settings classes.
 */
namespace SeltaVia.Setting {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.10.0.0")]
    internal sealed partial class ZLA0452 : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Created once by the static initializer on first use; the Synchronized wrapper takes a
        /// lock around each access from threads sharing it.
        /// </summary>
        private static ZLA0452 defaultInstance = ((ZLA0452)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ZLA0452())));
        
        /// <summary>
        /// Hands out the same instance every time, so all readers see what any writer has set.
        /// </summary>
        public static ZLA0452 Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Byte setting defaulting to 3, converted from the attribute text when nothing is stored.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte S1Baud {
            get {
                // The cast unboxes and succeeds only for a stored byte; the key string must equal
                // the property name or the lookup throws.
                return ((byte)(this["S1Baud"]));
            }
            set {
                // Raises SettingChanging, which can be cancelled, then PropertyChanged; the value
                // stays in memory until Save.
                this["S1Baud"] = value;
            }
        }

        /// <summary>
        /// Defaults to 1; Reset on Default restores it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte S1Bit {
            get {
                return ((byte)(this["S1Bit"]));
            }
            set {
                this["S1Bit"] = value;
            }
        }

        /// <summary>
        /// Defaults to 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte S1Parity {
            get {
                return ((byte)(this["S1Parity"]));
            }
            set {
                this["S1Parity"] = value;
            }
        }

        /// <summary>
        /// Defaults to 0; a caller's (byte)256 is stored as 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte S1Stop {
            get {
                return ((byte)(this["S1Stop"]));
            }
            set {
                this["S1Stop"] = value;
            }
        }

        /// <summary>
        /// Same defaults as S1 (3, 1, 0, 0), kept under separate keys.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte S2Baud {
            get {
                return ((byte)(this["S2Baud"]));
            }
            set {
                this["S2Baud"] = value;
            }
        }

        /// <summary>
        /// Defaults to 1.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte S2Bit {
            get {
                return ((byte)(this["S2Bit"]));
            }
            set {
                this["S2Bit"] = value;
            }
        }

        /// <summary>
        /// Defaults to 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte S2Parity {
            get {
                return ((byte)(this["S2Parity"]));
            }
            set {
                this["S2Parity"] = value;
            }
        }

        /// <summary>
        /// Defaults to 0; getter and setter must both keep the key S2Stop.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte S2Stop {
            get {
                return ((byte)(this["S2Stop"]));
            }
            set {
                this["S2Stop"] = value;
            }
        }

        /// <summary>
        /// S3 repeats the defaults 3, 1, 0 and 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte S3Baud {
            get {
                return ((byte)(this["S3Baud"]));
            }
            set {
                this["S3Baud"] = value;
            }
        }

        /// <summary>
        /// Defaults to 1.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte S3Bit {
            get {
                return ((byte)(this["S3Bit"]));
            }
            set {
                this["S3Bit"] = value;
            }
        }

        /// <summary>
        /// Defaults to 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte S3Parity {
            get {
                return ((byte)(this["S3Parity"]));
            }
            set {
                this["S3Parity"] = value;
            }
        }

        /// <summary>
        /// Defaults to 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte S3Stop {
            get {
                return ((byte)(this["S3Stop"]));
            }
            set {
                this["S3Stop"] = value;
            }
        }

        /// <summary>
        /// S4 repeats the same defaults, independent of the other three groups.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte S4Baud {
            get {
                return ((byte)(this["S4Baud"]));
            }
            set {
                this["S4Baud"] = value;
            }
        }

        /// <summary>
        /// Defaults to 1.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte S4Bit {
            get {
                return ((byte)(this["S4Bit"]));
            }
            set {
                this["S4Bit"] = value;
            }
        }

        /// <summary>
        /// Defaults to 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte S4Parity {
            get {
                return ((byte)(this["S4Parity"]));
            }
            set {
                this["S4Parity"] = value;
            }
        }

        /// <summary>
        /// Defaults to 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte S4Stop {
            get {
                return ((byte)(this["S4Stop"]));
            }
            set {
                this["S4Stop"] = value;
            }
        }

        /// <summary>
        /// Defaults to 1; the four Add settings default to 1, 2, 3 and 4 for S1 to S4.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte S1Add {
            get {
                // Unboxing needs a stored byte; any other boxed numeric type throws
                // InvalidCastException.
                return ((byte)(this["S1Add"]));
            }
            set {
                this["S1Add"] = value;
            }
        }

        /// <summary>
        /// Defaults to 2, one more than S1Add.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public byte S2Add {
            get {
                return ((byte)(this["S2Add"]));
            }
            set {
                this["S2Add"] = value;
            }
        }

        /// <summary>
        /// Defaults to 3.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte S3Add {
            get {
                return ((byte)(this["S3Add"]));
            }
            set {
                this["S3Add"] = value;
            }
        }

        /// <summary>
        /// Defaults to 4; no check here keeps the four Add values distinct once a user changes
        /// them.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public byte S4Add {
            get {
                return ((byte)(this["S4Add"]));
            }
            set {
                // Stays in memory until Save on Default writes it to the current user's stored
                // settings.
                this["S4Add"] = value;
            }
        }
    }
}
