/*
 * Syncs a ProtocolV33Model with the persisted Setting.ZLA0452 values. They cover four
 * serial-parameter groups (S1 to S4) and one address for each group. ResetParams assigns fixed
 * defaults, saves them, and then pulls them into the model through UpdataParams. SaveParams pushes
 * the model's values into the settings and saves. The settings object sits between the model and
 * storage, so UpdataParams must run to make stored changes visible in the model.
 */
using Protocol;

namespace SeltaVia.Tool.Protocol.V33
{
    public class ParamsZLA0452
    {
        /// <summary>
        /// Every one of the 20 stored fields receives a fixed value, so the reset leaves no earlier
        /// setting behind.
        /// </summary>
        public void ResetParams(ProtocolV33Model model)
        {

            Setting.ZLA0452.Default.S1Baud = 3;
            Setting.ZLA0452.Default.S1Bit = 1;
            Setting.ZLA0452.Default.S1Parity = 0;
            Setting.ZLA0452.Default.S1Stop = 0;

            Setting.ZLA0452.Default.S2Baud = 3;
            Setting.ZLA0452.Default.S2Bit = 1;
            Setting.ZLA0452.Default.S2Parity = 0;
            Setting.ZLA0452.Default.S2Stop = 0; 
            
            Setting.ZLA0452.Default.S3Baud = 3;
            Setting.ZLA0452.Default.S3Bit = 1;
            Setting.ZLA0452.Default.S3Parity = 0;
            Setting.ZLA0452.Default.S3Stop = 0;

            Setting.ZLA0452.Default.S4Baud = 3;
            Setting.ZLA0452.Default.S4Bit = 1;
            Setting.ZLA0452.Default.S4Parity = 0;
            Setting.ZLA0452.Default.S4Stop = 0;

            // The four addresses reset to 1, 2, 3 and 4, so each group gets its own address.
            Setting.ZLA0452.Default.S1Add = 1;
            Setting.ZLA0452.Default.S2Add = 2;
            Setting.ZLA0452.Default.S3Add = 3;
            Setting.ZLA0452.Default.S4Add = 4;

            Setting.ZLA0452.Default.Save();

            // Reading back through UpdataParams rather than assigning the model directly keeps the
            // model and the saved settings identical after the reset.
            UpdataParams(model);

        }

        /// <summary>
        /// Only reads from the settings and never saves, so it is safe to call repeatedly to reload
        /// the stored values into the model.
        /// </summary>
        public void UpdataParams(ProtocolV33Model model)
        {
            model.S1Baud = Setting.ZLA0452.Default.S1Baud;
            model.S1Bit = Setting.ZLA0452.Default.S1Bit;
            model.S1Parity = Setting.ZLA0452.Default.S1Parity;
            model.S1Stop = Setting.ZLA0452.Default.S1Stop;

            model.S2Baud = Setting.ZLA0452.Default.S2Baud;
            model.S2Bit = Setting.ZLA0452.Default.S2Bit;
            model.S2Parity = Setting.ZLA0452.Default.S2Parity;
            model.S2Stop = Setting.ZLA0452.Default.S2Stop;

            model.S3Baud = Setting.ZLA0452.Default.S3Baud;
            model.S3Bit = Setting.ZLA0452.Default.S3Bit;
            model.S3Parity = Setting.ZLA0452.Default.S3Parity;
            model.S3Stop = Setting.ZLA0452.Default.S3Stop;


            model.S4Baud = Setting.ZLA0452.Default.S4Baud;
            model.S4Bit = Setting.ZLA0452.Default.S4Bit;
            model.S4Parity = Setting.ZLA0452.Default.S4Parity;
            model.S4Stop = Setting.ZLA0452.Default.S4Stop;

            model.S1Add = Setting.ZLA0452.Default.S1Add;
            model.S2Add = Setting.ZLA0452.Default.S2Add;
            model.S3Add = Setting.ZLA0452.Default.S3Add;
            model.S4Add = Setting.ZLA0452.Default.S4Add;

        }

        /// <summary>
        /// Writes the same 20 fields that UpdataParams reads, in reverse direction. The field lists
        /// in all three methods have to stay matched.
        /// </summary>
        public void SaveParams(ProtocolV33Model model)
        {
            Setting.ZLA0452.Default.S1Baud = model.S1Baud;
            Setting.ZLA0452.Default.S1Bit = model.S1Bit;
            Setting.ZLA0452.Default.S1Parity = model.S1Parity;
            Setting.ZLA0452.Default.S1Stop = model.S1Stop;

            Setting.ZLA0452.Default.S2Baud = model.S2Baud;
            Setting.ZLA0452.Default.S2Bit = model.S2Bit;
            Setting.ZLA0452.Default.S2Parity = model.S2Parity;
            Setting.ZLA0452.Default.S2Stop = model.S2Stop;

            Setting.ZLA0452.Default.S3Baud = model.S3Baud;
            Setting.ZLA0452.Default.S3Bit = model.S3Bit;
            Setting.ZLA0452.Default.S3Parity = model.S3Parity;
            Setting.ZLA0452.Default.S3Stop = model.S3Stop;

            Setting.ZLA0452.Default.S4Baud = model.S4Baud;
            Setting.ZLA0452.Default.S4Bit = model.S4Bit;
            Setting.ZLA0452.Default.S4Parity = model.S4Parity;
            Setting.ZLA0452.Default.S4Stop = model.S4Stop;

            Setting.ZLA0452.Default.S1Add = model.S1Add;
            Setting.ZLA0452.Default.S2Add = model.S2Add;
            Setting.ZLA0452.Default.S3Add = model.S3Add;
            Setting.ZLA0452.Default.S4Add = model.S4Add;


            // Persists the assignments above. Skipping it would leave them only in memory.
            Setting.ZLA0452.Default.Save();
        }
    }
}
