namespace DeviceInterfaceLib.Messages
{
    internal class GetDhcpMonitorMessage : Message
    {
        public GetDhcpMonitorMessage()
                : this(null)
        {
            Initialize(539, 0);
        }

        public GetDhcpMonitorMessage(byte[] bytes)
            : base(bytes)
        {}
    }
}
