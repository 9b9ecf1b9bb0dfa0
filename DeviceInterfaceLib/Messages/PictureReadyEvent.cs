namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Event frame with a header only and no payload.
    /// </summary>
    class PictureReadyEvent : Message
    {
        public PictureReadyEvent() : this(null)
        {
            Initialize((ushort)Constants.MessageType.PICTURE_READY_EVENT_MSG,
                       0);
        }
        public PictureReadyEvent(byte[] bytes) : base(bytes) { }
    }
}
