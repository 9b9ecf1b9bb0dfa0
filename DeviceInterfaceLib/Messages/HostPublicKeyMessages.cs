using System;
using DeviceInterfaceLib.Structures;
using System.Text;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Carries public keys as raw bytes. The host message has a 128-byte field that SetKey fills
    /// and zero-pads. The response copies a 64-byte key out of a received frame and also keeps it
    /// as UTF-8 text.
    /// </summary>
    class HostPublicKeyMessage : Message
    {
        public HostPublicKeyMessage() : this(null)
        {
            Initialize((ushort)Constants.MessageType.HOST_PUBLIC_KEY_EVENT,
                       128);
        }
        public HostPublicKeyMessage(byte[] bytes) : base(bytes)
        {
        }

        /// <summary>
        /// The key goes in at offset 6 and every byte after it is zeroed. A key longer than 128
        /// bytes overruns the frame, and Buffer.BlockCopy then throws ArgumentException.
        /// </summary>
        internal void SetKey(byte[] key)
        {
            int offset = 6;
            Buffer.BlockCopy(key, 0, data_, offset, key.Length);
            offset += key.Length;
            for (int i = offset; i < data_.Length; ++i)
                Buffer.SetByte(data_, i, 0x00);
        }
    }

    class HostPublicKeyResponse : Message
    {
        /// <summary>
        /// Uses the device key event type with a 64-byte payload; the chained null constructor
        /// returns early, so KeyBytes and Key stay null.
        /// </summary>
        public HostPublicKeyResponse() : this(null)
        {
            Initialize((ushort)Constants.MessageType.DEVICE_PUBLIC_KEY_EVENT,
                       64);
        }
        public HostPublicKeyResponse(byte[] bytes) : base(bytes)
        {
            if (bytes == null)
                return;
            int subLen = 64;
            KeyBytes = new byte[subLen];
            // The frame must hold at least 70 bytes (6 header plus 64 key), or BlockCopy throws.
            Buffer.BlockCopy(bytes, 6, KeyBytes, 0, subLen);
            Key = Encoding.UTF8.GetString(KeyBytes);
        }
        
        public byte[] KeyBytes { get; private set; }
        public string Key { get; private set; }
    }
}
