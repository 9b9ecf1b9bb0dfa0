/*
 * Builds the outgoing club mode request with an empty payload, or wraps a received buffer.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetClubModeMessage : Message
    {
        public GetClubModeMessage()         
            : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_CLUB_MODE_REQ, 0);
        }

        public GetClubModeMessage(byte[] bytes)
             : base(bytes)
        {}
    }
}
