namespace DeviceInterfaceLib.Messages
{
    class PictureReadyEvent : Message
    {
        public PictureReadyEvent() : this(null)
        {
            Initialize((ushort)Constants.MessageType.PICTURE_READY_EVT,
                       0);
        }
        public PictureReadyEvent(byte[] bytes) : base(bytes) { }
    }
}
