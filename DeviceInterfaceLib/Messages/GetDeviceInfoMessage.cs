/*
 * Builds the outgoing device info request with an empty payload, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetDeviceInfoMessage : Message
    {
        public GetDeviceInfoMessage()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_DEVICE_INFO_REQ, 0);
        }

        public GetDeviceInfoMessage(byte[] bytes)
            : base(bytes)
        { }
    }
}
