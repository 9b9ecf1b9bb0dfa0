namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Carries one payload byte at offset 6 that tells which hand the player uses.
    /// </summary>
    class HandednessChangedMessage : Message
    {
        public HandednessChangedMessage() : this(null)
        {
            Initialize((ushort)Constants.MessageType.HANDEDNESS_CHANGED_EVENT_MSG,
                       1);
        }
        public HandednessChangedMessage(byte[] bytes) : base(bytes)
        {
        }

        public void SetHandednessIsRight(bool isRight)
        {
            // Zero means right-handed and one means left-handed.
            data_[6] = (byte)(isRight ? 0x00 : 0x01);
        }

        public bool GetHandednessIsRight()
        {
            // Any nonzero byte, not only 0x01, reads as not right-handed.
            return data_[6] == 0x00;
        }
    }
}
