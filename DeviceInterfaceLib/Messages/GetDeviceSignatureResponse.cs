/*
 * Carries a device signature as the response payload. SetSignature sizes the message to the
 * signature, and GetSignature copies the payload out.
 */
namespace DeviceInterfaceLib.Messages
{
    internal class GetDeviceSignatureResponse : Message
    {
        //	Implementation
        public GetDeviceSignatureResponse()				
            : this(null)
        {
            Initialize(4626, 1024);
        }

        public GetDeviceSignatureResponse(byte[] bytes)
            : base(bytes)
        {
        }

        public void SetSignature(byte[] signature)
        {
            uint payload_size = (uint)signature.Length;
            // Initialize is re-run with the signature's length, replacing the default 1024-byte
            // size before the copy.
            Initialize(4626, payload_size);
            System.Buffer.BlockCopy(signature, 0, data_, PAYLOAD_OFFSET, (int)payload_size);
        }

        public byte[] GetSignature()
        {
            uint size = SizeFromHeader();
            // The header size is clamped to the bytes actually present after PAYLOAD_OFFSET, and
            // never drops below 0. If the header claims 1024 but only 256 payload bytes arrived,
            // 256 are returned.
            int available = System.Math.Max(0, data_.Length - PAYLOAD_OFFSET);
            if (size > available)
            {
                size = (uint)available;
            }
            byte[] signature = new byte[size];

            System.Buffer.BlockCopy(data_, PAYLOAD_OFFSET, signature, 0, (int)size);

            return signature;
        }
    }
}
