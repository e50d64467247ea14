/*
 * Keeps a ProtocolV32Model and the persisted Setting.ZLA0451 values in step. They cover four
 * serial-parameter groups (S1, S2, S3, M1) and a device and map address for each of S1 to S3.
 * ResetParams writes fixed defaults into the settings, saves them, then calls UpdataParams to copy
 * the settings into the model. SaveParams copies from the model back to the settings and saves. In
 * every shown path the model gets its values from the settings object, never directly.
 */
using Protocol;

namespace SeltaVia.Tool.Protocol.V32
{
    public class ParamsZLA0451
    {
        /// <summary>
        /// Overwrites every stored field this class handles, so nothing set before survives a
        /// reset.
        /// </summary>
        public void ResetParams(ProtocolV32Model model)
        {

            Setting.ZLA0451.Default.S1Baud = 3;
            Setting.ZLA0451.Default.S1Bit = 1;
            Setting.ZLA0451.Default.S1Parity = 0;
            Setting.ZLA0451.Default.S1Stop = 0;

            Setting.ZLA0451.Default.S2Baud = 3;
            Setting.ZLA0451.Default.S2Bit = 1;
            Setting.ZLA0451.Default.S2Parity = 0;
            Setting.ZLA0451.Default.S2Stop = 0;

            Setting.ZLA0451.Default.S3Baud = 3;
            Setting.ZLA0451.Default.S3Bit = 1;
            Setting.ZLA0451.Default.S3Parity = 0;
            Setting.ZLA0451.Default.S3Stop = 0;

            Setting.ZLA0451.Default.M1Baud = 3;
            Setting.ZLA0451.Default.M1Bit = 1;
            Setting.ZLA0451.Default.M1Parity = 0;
            Setting.ZLA0451.Default.M1Stop = 0;

            // The device addresses all reset to 1, while the map addresses become 1, 2 and 3, one
            // for each S group.
            Setting.ZLA0451.Default.S1DevAdd = 1;
            Setting.ZLA0451.Default.S1MapAdd = 1;
            Setting.ZLA0451.Default.S2DevAdd = 1;
            Setting.ZLA0451.Default.S2MapAdd = 2;
            Setting.ZLA0451.Default.S3DevAdd = 1;
            Setting.ZLA0451.Default.S3MapAdd = 3;

            Setting.ZLA0451.Default.Save();

            // The model is refreshed from the settings rather than set directly, so after a reset
            // both hold the same values.
            UpdataParams(model);

        }

        /// <summary>
        /// Copies each stored value into the matching model property. It does not save, so calling
        /// it only reloads what the settings currently hold.
        /// </summary>
        public void UpdataParams(ProtocolV32Model model)
        {
            model.S1Baud = Setting.ZLA0451.Default.S1Baud;
            model.S1Bit = Setting.ZLA0451.Default.S1Bit;
            model.S1Parity = Setting.ZLA0451.Default.S1Parity;
            model.S1Stop = Setting.ZLA0451.Default.S1Stop;

            model.S2Baud = Setting.ZLA0451.Default.S2Baud;
            model.S2Bit = Setting.ZLA0451.Default.S2Bit;
            model.S2Parity = Setting.ZLA0451.Default.S2Parity;
            model.S2Stop = Setting.ZLA0451.Default.S2Stop;

            model.S3Baud = Setting.ZLA0451.Default.S3Baud;
            model.S3Bit = Setting.ZLA0451.Default.S3Bit;
            model.S3Parity = Setting.ZLA0451.Default.S3Parity;
            model.S3Stop = Setting.ZLA0451.Default.S3Stop;

            model.M1Baud = Setting.ZLA0451.Default.M1Baud;
            model.M1Bit = Setting.ZLA0451.Default.M1Bit;
            model.M1Parity = Setting.ZLA0451.Default.M1Parity;
            model.M1Stop = Setting.ZLA0451.Default.M1Stop;

            // These six address fields are separate from the four port groups above and are copied
            // the same way.
            model.S1DevAdd = Setting.ZLA0451.Default.S1DevAdd;
            model.S1MapAdd = Setting.ZLA0451.Default.S1MapAdd;
            model.S2DevAdd = Setting.ZLA0451.Default.S2DevAdd;
            model.S2MapAdd = Setting.ZLA0451.Default.S2MapAdd;
            model.S3DevAdd = Setting.ZLA0451.Default.S3DevAdd;
            model.S3MapAdd = Setting.ZLA0451.Default.S3MapAdd;

        }

        /// <summary>
        /// Mirrors UpdataParams over the same 22 fields. A field added to any one of the three
        /// methods must also be added to the other two, or it will not round-trip.
        /// </summary>
        public void SaveParams(ProtocolV32Model model)
        {
            Setting.ZLA0451.Default.S1Baud = model.S1Baud;
            Setting.ZLA0451.Default.S1Bit = model.S1Bit;
            Setting.ZLA0451.Default.S1Parity = model.S1Parity;
            Setting.ZLA0451.Default.S1Stop = model.S1Stop;

            Setting.ZLA0451.Default.S2Baud = model.S2Baud;
            Setting.ZLA0451.Default.S2Bit = model.S2Bit;
            Setting.ZLA0451.Default.S2Parity = model.S2Parity;
            Setting.ZLA0451.Default.S2Stop = model.S2Stop;

            Setting.ZLA0451.Default.S3Baud = model.S3Baud;
            Setting.ZLA0451.Default.S3Bit = model.S3Bit;
            Setting.ZLA0451.Default.S3Parity = model.S3Parity;
            Setting.ZLA0451.Default.S3Stop = model.S3Stop;

            Setting.ZLA0451.Default.M1Baud = model.M1Baud;
            Setting.ZLA0451.Default.M1Bit = model.M1Bit;
            Setting.ZLA0451.Default.M1Parity = model.M1Parity;
            Setting.ZLA0451.Default.M1Stop = model.M1Stop;

            Setting.ZLA0451.Default.S1DevAdd = model.S1DevAdd;
            Setting.ZLA0451.Default.S1MapAdd = model.S1MapAdd;
            Setting.ZLA0451.Default.S2DevAdd = model.S2DevAdd;
            Setting.ZLA0451.Default.S2MapAdd = model.S2MapAdd;
            Setting.ZLA0451.Default.S3DevAdd = model.S3DevAdd;
            Setting.ZLA0451.Default.S3MapAdd = model.S3MapAdd;


            // Without this call, the copied values would stay only in the in-memory settings
            // object.
            Setting.ZLA0451.Default.Save();
        }
    }
}
