/*
 * Builds the outgoing error codes request with an empty payload, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetErrorCodesMessage : Message
    {
        public GetErrorCodesMessage()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_ERROR_CODES_REQ, 0);
        }

        public GetErrorCodesMessage(byte[] bytes)
            : base(bytes)
        { }
    }
}
