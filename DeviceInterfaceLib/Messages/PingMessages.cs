namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Defines a ping request carrying a status word and a test word, and a reply whose PingGood
    /// accepts only a status of 1 together with a fixed test value. The reply's expected value
    /// differs from the request's own test word, and SetPingData fills the reply in the same
    /// two-word layout.
    /// </summary>
    class PingMessage : Message
    {
        uint testData_ = 0x000055AF;

        public PingMessage() : this(null)
        {
            Initialize((ushort)Constants.MessageType.PING_REQ,
                       8);
            int offset = 6;
            this.SetField(1, offset); offset += 4;
            this.SetField(testData_, offset); offset += 4;
        }
        public PingMessage(byte[] bytes) : base(bytes)
        {
        }

        public uint GetPingData()
        {
            int offset = 10;
            return this.ToUInt32(offset);
        }
    }

    class PingResponse : Message
    {
        const uint testData_ = 0xffffaa50;

        public PingResponse() : this(null)
        {
            Initialize((ushort)Constants.MessageType.PING_RSP,
                       8);
        }
        public PingResponse(byte[] bytes) : base(bytes)
        {
        }

        public bool PingGood()
        {
            int offset = 6;
            // Both words must match; a status of 1 with any other test word still fails.
            bool pingSuccess = (ToUInt32(offset) == 0x00000001); offset += 4;
            bool dataMatches = (ToUInt32(offset) == testData_); offset += 4;
            return pingSuccess && dataMatches;
        }

        public void SetPingData(uint data)
        {
            int offset = 6;
            // PingGood returns true only when data equals the fixed test value.
            this.SetField(1, offset); offset += 4;
            this.SetField(data, offset); offset += 4;
        }
    }
}
