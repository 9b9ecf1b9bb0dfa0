namespace DeviceInterfaceLib.Messages
{
    internal class GetDeviceInfoMessage : Message
    {
        public GetDeviceInfoMessage()
                : this(null)
        {
            Initialize(514, 0);
        }

        public GetDeviceInfoMessage(byte[] bytes)
            : base(bytes)
        { }
    }
}
