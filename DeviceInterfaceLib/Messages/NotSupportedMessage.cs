namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Carries a single 16-bit message type value at offset 6, written and read in host byte order.
    /// </summary>
    class NotSupportedMessage : Message
    {
        /// <summary>
        /// Initialize allocates the 2-byte payload needed by the property.
        /// </summary>
        public NotSupportedMessage() : this(null)
        {
            Initialize((ushort)Constants.MessageType.NOT_SUPPORTED_EVENT,
                       2);
        }
        public NotSupportedMessage(byte[] bytes) : base(bytes)
        {
        }

        //======================
        // Getters/Setters
        //----------------------
        public ushort UnsupportedMessageID
        {
            get
            {
                int offset = 6;
                // Needs an 8-byte frame; a shorter wrapped frame makes BlockCopy throw.
                return ToUInt16(offset, false);
            }
            set
            {
                int offset = 6;
                this.SetField(value, offset); offset += 2;
            }
        }
    }
}
