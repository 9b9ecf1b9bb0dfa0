/*
 * Builds the outgoing APIPA mode request with an empty payload, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetApipaModeMessage : Message
    {
        public GetApipaModeMessage()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_APIPA_MODE_REQ, 0);
        }

        public GetApipaModeMessage(byte[] bytes)
            : base(bytes)
        {}
    }
}
