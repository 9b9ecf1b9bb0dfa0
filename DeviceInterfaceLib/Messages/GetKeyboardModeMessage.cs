/*
 * Builds the outgoing keyboard mode request with an empty payload, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetKeyboardModeMessage : Message
    {
        public GetKeyboardModeMessage()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_KEYBOARD_MODE_REQ, 0);
        }

        public GetKeyboardModeMessage(byte[] bytes)
            : base(bytes)
        {}
    }
}
