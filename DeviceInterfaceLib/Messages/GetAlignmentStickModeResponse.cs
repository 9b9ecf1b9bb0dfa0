/*
 * Reads the one-byte alignment stick mode from a response message.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetAlignmentStickModeResponse : Message
    {
        public GetAlignmentStickModeResponse()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_ALIGNMENT_STICK_MODE_RSP, 1);
        }

        public GetAlignmentStickModeResponse(byte[] bytes)
            : base(bytes)
        {
        }

        public byte GetData()
        {
            byte retVal = Constants.MessageConstants.MODE_FAILED; // No Response

            // A null buffer makes the lifted comparison false, as does a buffer shorter than 7
            // bytes. Both cases return MODE_FAILED instead of indexing past the end.
            if (this.data_?.Length >= 1 + 6)
            {
                retVal = this.data_[6];
            }

            return retVal;
        }
    }
}
