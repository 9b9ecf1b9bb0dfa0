/*
 * Builds the device signature request, whose 16-byte payload carries an application key. SetAppKey
 * writes the key and GetAppKey reads it back.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetDeviceSignatureMessage : Message
    {
        //	Implementation
        public GetDeviceSignatureMessage()
                : this(null)
        {
            Initialize(530, 16);
        }

        public GetDeviceSignatureMessage(byte[] bytes)
            : base(bytes)
        { }

        public void SetAppKey(byte[] appKey)
        {
            // Copies exactly the first 16 bytes; an array shorter than 16 makes BlockCopy throw.
            System.Buffer.BlockCopy(appKey, 0, data_, PAYLOAD_OFFSET, 16);
        }


        public byte[] GetAppKey()
        {
            byte[] appKey = new byte[16];
            // Returns a new array, so changing it does not touch the message buffer.
            System.Buffer.BlockCopy(data_, PAYLOAD_OFFSET, appKey, 0, 16);

            return appKey;
        }
    }
}
