/*
 * Message type carrying one string value through the MVVM toolkit's ValueChangedMessage base.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace SeltaVia.Tool
{
    public class MessageDeviceName : ValueChangedMessage<string>
    {
        public MessageDeviceName(string value) : base(value)
        {
        }
    }
}
