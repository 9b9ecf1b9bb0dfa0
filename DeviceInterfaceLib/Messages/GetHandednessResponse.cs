namespace DeviceInterfaceLib.Messages
{
    internal class GetHandednessResponse : Message
    {
        public GetHandednessResponse()
                : this(null)
        {
            // The one-byte payload holds the handedness flag read at byte 6.
            Initialize((ushort)Constants.MessageType.GET_HANDEDNESS_RSP, 1);
        }

        public GetHandednessResponse(byte[] bytes)
            : base(bytes)
        { }

        /// <summary>
        /// Returns true for a right-handed system (hitting zone on right of image), otherwise
        /// returns false for a left-handed system
        /// </summary>
        /// <returns></returns>
        public bool IsRightHanded()
        {
            // Payload starts at byte 6. Zero there means right-handed; any other value reads as
            // left-handed.
            return data_[6] == 0;
        }
    }
}
