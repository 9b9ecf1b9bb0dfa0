namespace DeviceInterfaceLib.Messages
{
    internal class GetApipaModeMessage : Message
    {
        public GetApipaModeMessage()
                : this(null)
        {
            Initialize(537, 0);
        }

        public GetApipaModeMessage(byte[] bytes)
            : base(bytes)
        {}
    }
}
