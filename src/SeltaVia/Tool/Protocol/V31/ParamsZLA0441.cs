/*
 * Copies the line settings of ports M1, M2, M3, M4 and S1, and the timeouts of the four M ports,
 * between the process-wide Setting.ZLA0441.Default store and a ProtocolV31Model. UpdataParams
 * fills the model from the store, and SaveParams copies the model back and persists it.
 * ResetParams writes fixed values to the store, saves them and then reloads the model through
 * UpdataParams. Each method names every field one by one, so a port added to the model or the
 * store must be added to all three methods.
 */
using Protocol;

namespace SeltaVia.Tool.Protocol.V31
{
    /// <summary>
    /// Stores the ports M1, M2, M3, M4, S1 and their timeouts in Setting.ZLA0441.
    /// </summary>
    public class ParamsZLA0441
    {
        /// <summary>
        /// Resets every port to the same line settings and each timeout to 1000, persists, then
        /// refreshes the model.
        /// </summary>
        public void ResetParams(ProtocolV31Model model)
        {
            // The same 3, 1, 0, 0 codes that ParamsZLA0421 writes on reset and that the ZLA0811
            // settings hold as defaults.
            Setting.ZLA0441.Default.M1Baud = 3;
            Setting.ZLA0441.Default.M1Bit = 1;
            Setting.ZLA0441.Default.M1Parity = 0;
            Setting.ZLA0441.Default.M1Stop = 0;

            Setting.ZLA0441.Default.M2Baud = 3;
            Setting.ZLA0441.Default.M2Bit = 1;
            Setting.ZLA0441.Default.M2Parity = 0;
            Setting.ZLA0441.Default.M2Stop = 0;

            Setting.ZLA0441.Default.M3Baud = 3;
            Setting.ZLA0441.Default.M3Bit = 1;
            Setting.ZLA0441.Default.M3Parity = 0;
            Setting.ZLA0441.Default.M3Stop = 0;

            Setting.ZLA0441.Default.M4Baud = 3;
            Setting.ZLA0441.Default.M4Bit = 1;
            Setting.ZLA0441.Default.M4Parity = 0;
            Setting.ZLA0441.Default.M4Stop = 0;

            Setting.ZLA0441.Default.S1Baud = 3;
            Setting.ZLA0441.Default.S1Bit = 1;
            Setting.ZLA0441.Default.S1Parity = 0;
            Setting.ZLA0441.Default.S1Stop = 0;

            // Only M1 to M4 get a timeout; S1 has line settings but no timeout field here.
            Setting.ZLA0441.Default.M1Timeout = 1000;
            Setting.ZLA0441.Default.M2Timeout = 1000;
            Setting.ZLA0441.Default.M3Timeout = 1000;
            Setting.ZLA0441.Default.M4Timeout = 1000;

            // Persists the reset to the user configuration; the model reload below reads the
            // in-memory store and would not need this.
            Setting.ZLA0441.Default.Save();

            // The model is filled from the store rather than set directly, so after a reset the
            // two always hold the same values.
            UpdataParams(model);
        }

        /// <summary>
        /// Loads stored values into the model only.
        /// </summary>
        public void UpdataParams(ProtocolV31Model model)
        {
            // Reads only: any unsaved values in the model are replaced by the stored ones, and
            // nothing is written back.
            model.M1Baud = Setting.ZLA0441.Default.M1Baud;
            model.M1Bit = Setting.ZLA0441.Default.M1Bit;
            model.M1Parity = Setting.ZLA0441.Default.M1Parity;
            model.M1Stop = Setting.ZLA0441.Default.M1Stop;

            model.M2Baud = Setting.ZLA0441.Default.M2Baud;
            model.M2Bit = Setting.ZLA0441.Default.M2Bit;
            model.M2Parity = Setting.ZLA0441.Default.M2Parity;
            model.M2Stop = Setting.ZLA0441.Default.M2Stop;

            model.M3Baud = Setting.ZLA0441.Default.M3Baud;
            model.M3Bit = Setting.ZLA0441.Default.M3Bit;
            model.M3Parity = Setting.ZLA0441.Default.M3Parity;
            model.M3Stop = Setting.ZLA0441.Default.M3Stop;

            model.M4Baud = Setting.ZLA0441.Default.M4Baud;
            model.M4Bit = Setting.ZLA0441.Default.M4Bit;
            model.M4Parity = Setting.ZLA0441.Default.M4Parity;
            model.M4Stop = Setting.ZLA0441.Default.M4Stop;

            model.S1Baud = Setting.ZLA0441.Default.S1Baud;
            model.S1Bit = Setting.ZLA0441.Default.S1Bit;
            model.S1Parity = Setting.ZLA0441.Default.S1Parity;
            model.S1Stop = Setting.ZLA0441.Default.S1Stop;

            model.M1Timeout = Setting.ZLA0441.Default.M1Timeout;
            model.M2Timeout = Setting.ZLA0441.Default.M2Timeout;
            model.M3Timeout = Setting.ZLA0441.Default.M3Timeout;
            model.M4Timeout = Setting.ZLA0441.Default.M4Timeout;
        }

        /// <summary>
        /// Copies all model fields to storage and persists.
        /// </summary>
        public void SaveParams(ProtocolV31Model model)
        {
            // Every field is copied, changed or not, so the store becomes a full copy of the
            // model.
            Setting.ZLA0441.Default.M1Baud = model.M1Baud;
            Setting.ZLA0441.Default.M1Bit = model.M1Bit;
            Setting.ZLA0441.Default.M1Parity = model.M1Parity;
            Setting.ZLA0441.Default.M1Stop = model.M1Stop;

            Setting.ZLA0441.Default.M2Baud = model.M2Baud;
            Setting.ZLA0441.Default.M2Bit = model.M2Bit;
            Setting.ZLA0441.Default.M2Parity = model.M2Parity;
            Setting.ZLA0441.Default.M2Stop = model.M2Stop;

            Setting.ZLA0441.Default.M3Baud = model.M3Baud;
            Setting.ZLA0441.Default.M3Bit = model.M3Bit;
            Setting.ZLA0441.Default.M3Parity = model.M3Parity;
            Setting.ZLA0441.Default.M3Stop = model.M3Stop;

            Setting.ZLA0441.Default.M4Baud = model.M4Baud;
            Setting.ZLA0441.Default.M4Bit = model.M4Bit;
            Setting.ZLA0441.Default.M4Parity = model.M4Parity;
            Setting.ZLA0441.Default.M4Stop = model.M4Stop;

            Setting.ZLA0441.Default.S1Baud = model.S1Baud;
            Setting.ZLA0441.Default.S1Bit = model.S1Bit;
            Setting.ZLA0441.Default.S1Parity = model.S1Parity;
            Setting.ZLA0441.Default.S1Stop = model.S1Stop;

            Setting.ZLA0441.Default.M1Timeout = model.M1Timeout;
            Setting.ZLA0441.Default.M2Timeout = model.M2Timeout;
            Setting.ZLA0441.Default.M3Timeout = model.M3Timeout;
            Setting.ZLA0441.Default.M4Timeout = model.M4Timeout;

            // One Save after all nineteen assignments writes the whole set at once.
            Setting.ZLA0441.Default.Save();
        }
    }
}
