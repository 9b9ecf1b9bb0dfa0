/*
 * Builds a request that has no payload, and reads the one-byte wide-spin mode from the matching
 * reply, falling back to a fixed value when the reply is too short.
 */
namespace DeviceInterfaceLib.Messages
{
    class GetWidespinModeMessage : Message
    {
        public GetWidespinModeMessage() : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_WIDE_SPIN_MODE_REQ,
                       0);
        }
        public GetWidespinModeMessage(byte[] bytes) : base(bytes)
        {
        }
    }

    class GetWidespinModeResponse : Message
    {
        public GetWidespinModeResponse() : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_WIDE_SPIN_MODE_RSP,
                       0);
        }

        public GetWidespinModeResponse(byte[] bytes) : base(bytes)
        {
        }

        public byte GetData()
        {
            // The null-conditional makes a missing buffer compare as false, so a null buffer and a
            // frame of 6 bytes or fewer both take the fallback.
            if (data_?.Length >= 7)
                return data_[6];
            return 0xF0; //Default to old squarespin 
        }
    }
}
