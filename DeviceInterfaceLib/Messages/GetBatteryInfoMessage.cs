namespace DeviceInterfaceLib.Messages
{
    internal class GetBatteryInfoMessage : Message
    {
        public GetBatteryInfoMessage()
        {
            Initialize(569, 0);
        }

        public GetBatteryInfoMessage(byte[] bytes)
            : base(bytes)
        { }

    }
}
