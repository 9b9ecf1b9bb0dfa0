namespace DeviceInterfaceLib.Messages
{
    internal class GetBootModeResponse : Message
    {
        public GetBootModeResponse()
                : this(null)
        {
            Initialize(4367, 0);
        }

        public GetBootModeResponse(byte[] bytes)
            : base(bytes)
        {
        }

        public byte GetData()
        {
            byte retVal = 0xf0; // No Response

            if (this.data_?.Length >= 1 + 6)
            {
                retVal = this.data_[6];
            }

            return retVal;
        }
    }
}
