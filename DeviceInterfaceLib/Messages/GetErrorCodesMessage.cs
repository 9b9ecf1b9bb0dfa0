namespace DeviceInterfaceLib.Messages
{
    internal class GetErrorCodesMessage : Message
    {
        public GetErrorCodesMessage()
                : this(null)
        {
            Initialize(549, 0);
        }

        public GetErrorCodesMessage(byte[] bytes)
            : base(bytes)
        { }
    }
}
