namespace DeviceInterfaceLib.Messages
{
    internal class GetKeyboardModeMessage : Message
    {
        public GetKeyboardModeMessage()
                : this(null)
        {
            Initialize(541, 0);
        }

        public GetKeyboardModeMessage(byte[] bytes)
            : base(bytes)
        {}
    }
}
