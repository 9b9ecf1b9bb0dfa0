namespace DeviceInterfaceLib.Messages
{
    internal class GetAlignmentStickModeMessage : Message
    {
        public GetAlignmentStickModeMessage()
                : this(null)
        {
            Initialize(279, 0);
        }

        public GetAlignmentStickModeMessage(byte[] bytes)
            : base(bytes)
        {}
    }
}
