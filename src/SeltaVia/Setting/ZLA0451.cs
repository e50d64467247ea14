/*
 * Holds per-user byte values named Baud, Bit, Parity and Stop for the groups S1 to S3 and M1, plus
 * DevAdd and MapAdd bytes for S1 to S3. Everything is reached through the shared Default instance,
 * and each property reads or writes the base indexer under a key equal to its name. Values are
 * loaded on first access, start from the attribute defaults, and are persisted for the current
 * user only when Save is called on Default. Values are grouped under this class's full name, so
 * keys shared with other settings classes keep separate values.
 */
namespace SeltaVia.Setting {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.10.0.0")]
    internal sealed partial class ZLA0451 : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// The static initializer runs once, on first use of the class; Synchronized wraps the
        /// instance so each access from several threads is taken under a lock.
        /// </summary>
        private static ZLA0451 defaultInstance = ((ZLA0451)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ZLA0451())));
        
        /// <summary>
        /// Always returns the same wrapped instance, so every part of the program reads and writes
        /// one set of values.
        /// </summary>
        public static ZLA0451 Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Byte setting defaulting to 3, converted from the attribute text when nothing is stored
        /// for the current user.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte S1Baud {
            get {
                // The cast unboxes and works only because the value is held as a byte; a key
                // differing from the property name makes the indexer throw.
                return ((byte)(this["S1Baud"]));
            }
            set {
                // Assigning raises SettingChanging, which a handler can cancel, then
                // PropertyChanged; disk is untouched until Save.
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
        /// Defaults to 0; any byte 0 to 255 is accepted, and a caller's (byte)300 arrives as 44.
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
        /// Same defaults as S1 (3, 1, 0, 0), each under its own key.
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
        /// Defaults to 0; getter and setter must keep the same key S2Stop to reach one stored
        /// value.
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
        /// M1 has the same four byte settings and defaults as the S groups, stored independently of
        /// M1 settings in other classes.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte M1Baud {
            get {
                return ((byte)(this["M1Baud"]));
            }
            set {
                this["M1Baud"] = value;
            }
        }

        /// <summary>
        /// Defaults to 1.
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

        /// <summary>
        /// Defaults to 0.
        /// </summary>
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
        /// Defaults to 0.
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
        /// Defaults to 1; S1DevAdd, S2DevAdd and S3DevAdd all share this default, while the MapAdd
        /// values default to 1, 2 and 3.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte S1DevAdd {
            get {
                // Unboxing needs a stored byte; any other boxed numeric type would throw
                // InvalidCastException.
                return ((byte)(this["S1DevAdd"]));
            }
            set {
                this["S1DevAdd"] = value;
            }
        }

        /// <summary>
        /// Defaults to 1, the same as S1DevAdd.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte S1MapAdd {
            get {
                return ((byte)(this["S1MapAdd"]));
            }
            set {
                this["S1MapAdd"] = value;
            }
        }

        /// <summary>
        /// Defaults to 1, so out of the box S1 and S2 have equal DevAdd values.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte S2DevAdd {
            get {
                return ((byte)(this["S2DevAdd"]));
            }
            set {
                this["S2DevAdd"] = value;
            }
        }

        /// <summary>
        /// Defaults to 2, one more than S1MapAdd, so the three MapAdd defaults differ from each
        /// other.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public byte S2MapAdd {
            get {
                return ((byte)(this["S2MapAdd"]));
            }
            set {
                this["S2MapAdd"] = value;
            }
        }

        /// <summary>
        /// Defaults to 1.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte S3DevAdd {
            get {
                return ((byte)(this["S3DevAdd"]));
            }
            set {
                this["S3DevAdd"] = value;
            }
        }

        /// <summary>
        /// Defaults to 3; no check here keeps the three MapAdd values distinct once a user changes
        /// them.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public byte S3MapAdd {
            get {
                return ((byte)(this["S3MapAdd"]));
            }
            set {
                this["S3MapAdd"] = value;
            }
        }
    }
}
