/*
 * Reads the one-byte APIPA mode from a response message.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetApipaModeResponse : Message
    {
        public GetApipaModeResponse()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_APIPA_MODE_RSP, 1);
        }

        public GetApipaModeResponse(byte[] bytes)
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
