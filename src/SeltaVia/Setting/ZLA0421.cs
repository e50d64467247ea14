/*
 * Holds per-user byte values named Baud, Bit, Parity and Stop for the groups M1, M2 and S1, plus
 * ushort timeouts for M1 and M2. Callers go through the shared Default instance, and each property
 * reads or writes the base indexer under a key equal to its own name. Values load on first access,
 * fall back to the attribute default when nothing is stored, and stay in memory until Save is
 * called on Default.
 */
namespace SeltaVia.Setting {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.10.0.0")]
    internal sealed partial class ZLA0421 : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so each access from threads sharing Default is taken
        /// under a lock; the static initializer builds it once, when the class is first used.
        /// </summary>
        private static ZLA0421 defaultInstance = ((ZLA0421)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ZLA0421())));
        
        /// <summary>
        /// Every caller gets this same instance, so a value set in one place is what every other
        /// reader sees afterwards.
        /// </summary>
        public static ZLA0421 Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Byte setting, 0 to 255; when nothing is stored it reads as 3, converted from the
        /// attribute text to a byte.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte M1Baud {
            get {
                // The cast unboxes the stored object and works only because the value is held as a
                // byte, the declared type; a key that no longer matches the property name makes
                // the lookup throw.
                return ((byte)(this["M1Baud"]));
            }
            set {
                // Setting raises SettingChanging, which a handler can cancel, and then
                // PropertyChanged; nothing reaches disk until Save.
                this["M1Baud"] = value;
            }
        }

        /// <summary>
        /// Reads as 1 until a value is stored; Reset on Default brings it back to 1.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte M1Bit {
            get {
                return ((byte)(this["M1Bit"]));
            }
            set {
                this["M1Bit"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte M1Parity {
            get {
                return ((byte)(this["M1Parity"]));
            }
            set {
                this["M1Parity"] = value;
            }
        }

        /// <summary>
        /// Holds whatever byte it is given: a caller's (byte)300 arrives here as 44.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte M1Stop {
            get {
                return ((byte)(this["M1Stop"]));
            }
            set {
                this["M1Stop"] = value;
            }
        }

        /// <summary>
        /// Same default as M1Baud but kept under its own key, so changing one leaves the other
        /// untouched.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte M2Baud {
            get {
                return ((byte)(this["M2Baud"]));
            }
            set {
                this["M2Baud"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte M2Bit {
            get {
                return ((byte)(this["M2Bit"]));
            }
            set {
                this["M2Bit"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte M2Parity {
            get {
                return ((byte)(this["M2Parity"]));
            }
            set {
                this["M2Parity"] = value;
            }
        }

        /// <summary>
        /// The getter and setter must use the same key string, here M2Stop, or a write would not be
        /// seen by a read.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public byte M2Stop {
            get {
                return ((byte)(this["M2Stop"]));
            }
            set {
                this["M2Stop"] = value;
            }
        }

        /// <summary>
        /// Defaults to 3, like M1Baud and M2Baud.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte S1Baud {
            get {
                return ((byte)(this["S1Baud"]));
            }
            set {
                this["S1Baud"] = value;
            }
        }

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
        /// Ushort setting, 0 to 65535, default 1000; a caller's (ushort)70000 arrives as 4464,
        /// since only the low 16 bits survive.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public ushort M1Timeout {
            get {
                // Unboxing needs a stored ushort; an int of the same number would throw
                // InvalidCastException.
                return ((ushort)(this["M1Timeout"]));
            }
            set {
                this["M1Timeout"] = value;
            }
        }

        /// <summary>
        /// Independent of M1Timeout even though both default to 1000.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public ushort M2Timeout {
            get {
                return ((ushort)(this["M2Timeout"]));
            }
            set {
                this["M2Timeout"] = value;
            }
        }
    }
}
