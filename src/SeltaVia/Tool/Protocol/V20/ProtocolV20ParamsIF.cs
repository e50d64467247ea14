/*
 * A contract for updating, resetting and saving parameters held in a ProtocolV20Model.
 */
using Protocol;

namespace SeltaVia.Tool.Protocol.V20
{
    public interface ProtocolV20ParamsIF
    {
        void UpdataParams(ProtocolV20Model model);
        void ResetParams(ProtocolV20Model model);
        void SaveParams(ProtocolV20Model model);
    }
}
