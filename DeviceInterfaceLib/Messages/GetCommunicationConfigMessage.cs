namespace DeviceInterfaceLib.Messages
{
    internal class GetCommunicationConfigMessage : Message
    {
        public GetCommunicationConfigMessage()
                : this(null)
        {
            Initialize(590, 1);
        }

        public GetCommunicationConfigMessage(byte[] bytes)
            : base(bytes)
        { }

        public void SetInterface(byte connectType)
        {
            data_[PAYLOAD_OFFSET + 0] = connectType;
        }
    }
}
