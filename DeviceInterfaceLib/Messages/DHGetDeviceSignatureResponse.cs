/*
 * Carries a device signature of variable length after the 6-byte header, and the header's size
 * field records how many bytes follow.
 */
using System;
using System.Security.Cryptography;
using DeviceInterfaceLib.Networking;

namespace DeviceInterfaceLib.Messages
{
    class DHGetDeviceSignatureResponse : Message
    {
        //Max bytes size is 1024
        public DHGetDeviceSignatureResponse() : this((byte[])null)
        {
            Initialize((int)Constants.MessageType.DH_GET_DEVICE_SIGNATURE_RSP, 1024);
        }
        public DHGetDeviceSignatureResponse(byte[] bytes) : base(bytes) { }

        public void SetSignature(byte[] signature)
        {
            int len = signature.Length;

            // Resizes the message to exactly the signature's length before copying, so
            // GetSignature later returns the same number of bytes.
            Initialize((int)Constants.MessageType.DH_GET_DEVICE_SIGNATURE_RSP, (uint)len);
            Buffer.BlockCopy(signature, 0, data_, 6, len);
        }

        public byte[] GetSignature()
        {
            uint length = SizeFromHeader();
            byte[] sig = new byte[length];

            Buffer.BlockCopy(data_, 6, sig, 0, (int)length);
            return sig;
        }

    }
}
