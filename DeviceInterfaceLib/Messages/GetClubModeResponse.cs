namespace DeviceInterfaceLib.Messages
{
    internal class GetClubModeResponse : Message
    {
        // Implementation

        public GetClubModeResponse()
                : this(null)
        {
            Initialize(4368, 1);
        }

        public GetClubModeResponse(byte[] bytes)
            : base(bytes)
        {
        }

        public bool IsEnabled
        {
            get
            {
                return (ToByte(6) == 1);
            }
        }

    }
}
