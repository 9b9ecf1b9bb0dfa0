namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Response whose byte 46 carries optional device settings.
    /// </summary>
    internal class GetDeviceInfoExResponse : Message
    {
        // Implementation

        public GetDeviceInfoExResponse()
            : this(null)
        {
            Initialize(4672, 63);
        }

        public GetDeviceInfoExResponse(byte[] bytes)
            : base(bytes)
        { 
        }

        /// <summary>
        /// Only bit 0 of the settings byte is tested; the other bits are ignored.
        /// </summary>
        public bool GetIsDev()
        {
            const int offset = 46;
            byte isDevBitMask = 0x01; // Bitmask for retrieving setting

            // Read the optional device settings byte, and return if it is a dev device
            return (ToByte(offset) & isDevBitMask) != 0;
        }
    }
}
