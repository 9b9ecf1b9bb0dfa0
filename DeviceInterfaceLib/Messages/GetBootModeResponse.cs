/*
 * Reads the one-byte boot mode from a response message.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetBootModeResponse : Message
    {
        public GetBootModeResponse()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_BOOT_MODE_RSP, 0);
        }

        public GetBootModeResponse(byte[] bytes)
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
