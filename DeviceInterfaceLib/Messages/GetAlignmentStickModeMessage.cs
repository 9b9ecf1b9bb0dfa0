/*
 * Builds the outgoing alignment stick mode request with an empty payload, or wraps a received
 * buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetAlignmentStickModeMessage : Message
    {
        public GetAlignmentStickModeMessage()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_ALIGNMENT_STICK_MODE_REQ, 0);
        }

        public GetAlignmentStickModeMessage(byte[] bytes)
            : base(bytes)
        {}
    }
}
