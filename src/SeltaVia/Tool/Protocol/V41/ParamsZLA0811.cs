/*
 * Links a ProtocolV41Model to Setting.ZLA0811 through one serial-parameter group plus Mode and
 * BindName. ResetParams stores defaults and then loads them into the model, and SaveParams stores
 * the model's six values.
 */
using Protocol;

namespace SeltaVia.Tool.Protocol.V41
{
    public class ParamsZLA0811
    {
        public void ResetParams(ProtocolV41Model model)
        {
            Setting.ZLA0811.Default.Baud = 3;
            Setting.ZLA0811.Default.Bit = 1;
            Setting.ZLA0811.Default.Parity = 0;
            Setting.ZLA0811.Default.Stop = 0;

            Setting.ZLA0811.Default.Mode = 0;
            // BindName is reset to an empty string rather than null.
            Setting.ZLA0811.Default.BindName = "";

            Setting.ZLA0811.Default.Save();

            UpdataParams(model);

        }

        /// <summary>
        /// Copies without saving, so it only reloads what the settings hold.
        /// </summary>
        public void UpdataParams(ProtocolV41Model model)
        {
            model.Baud = Setting.ZLA0811.Default.Baud;
            model.Bit = Setting.ZLA0811.Default.Bit;
            model.Parity = Setting.ZLA0811.Default.Parity;
            model.Stop = Setting.ZLA0811.Default.Stop;

            model.Mode = Setting.ZLA0811.Default.Mode;
            model.BindName = Setting.ZLA0811.Default.BindName;
        }

        /// <summary>
        /// Any field added here also belongs in ResetParams and UpdataParams.
        /// </summary>
        public void SaveParams(ProtocolV41Model model)
        {
            Setting.ZLA0811.Default.Baud = model.Baud;
            Setting.ZLA0811.Default.Bit = model.Bit;
            Setting.ZLA0811.Default.Parity = model.Parity;
            Setting.ZLA0811.Default.Stop = model.Stop;

            Setting.ZLA0811.Default.Mode = model.Mode;
            Setting.ZLA0811.Default.BindName = model.BindName;

            Setting.ZLA0811.Default.Save();
        }
    }
}
