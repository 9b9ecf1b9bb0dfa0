/*
 * Builds the outgoing battery info request with an empty payload, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetBatteryInfoMessage : Message
    {
        public GetBatteryInfoMessage()
        {
            Initialize((ushort)Constants.MessageType.GET_BATTERY_INFO_REQ, 0);
        }

        public GetBatteryInfoMessage(byte[] bytes)
            : base(bytes)
        { }

    }
}
