/*
 * Reports whether club mode is on, read from the payload byte at index 6.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetClubModeResponse : Message
    {
        // Implementation

        public GetClubModeResponse()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_CLUB_MODE_RSP, 1);
        }

        public GetClubModeResponse(byte[] bytes)
            : base(bytes)
        {
        }

        public bool IsEnabled
        {
            get
            {
                // Only a byte of exactly 1 counts as enabled; any other value gives false.
                return (ToByte(6) == 1);
            }
        }

    }
}
