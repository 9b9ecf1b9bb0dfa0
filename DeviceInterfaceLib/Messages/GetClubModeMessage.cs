namespace DeviceInterfaceLib.Messages
{
    internal class GetClubModeMessage : Message
    {
        public GetClubModeMessage()         
            : this(null)
        {
            Initialize(272, 0);
        }

        public GetClubModeMessage(byte[] bytes)
             : base(bytes)
        {}
    }
}
