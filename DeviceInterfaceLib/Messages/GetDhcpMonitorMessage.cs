/*
 * Builds the outgoing DHCP monitor mode request with an empty payload, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetDhcpMonitorMessage : Message
    {
        public GetDhcpMonitorMessage()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_DHCP_MONITOR_MODE_REQ, 0);
        }

        public GetDhcpMonitorMessage(byte[] bytes)
            : base(bytes)
        {}
    }
}
