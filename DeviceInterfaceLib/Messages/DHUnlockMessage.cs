/*
 * Helps set up a new app key. An instance holds a 16-byte key at offset 6, while the static
 * helpers AES-encrypt an app key string with a shared secret: GenerateMsg wraps the encrypted
 * block in its own 6-byte header, and EncryptKey returns the bare block.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using DeviceInterfaceLib.Networking;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Used in negotiation of new app_key - 1st step
    ///</summary>
    class DHUnlockMessage : Message
    {
        public DHUnlockMessage() : this((byte[])null)
        {
            Initialize((int)Constants.MessageType.DH_GCQ_UNLOCK_REQ, 16);
        }
        public DHUnlockMessage(byte[] bytes) : base(bytes) { }

        public void SetAppKey(byte[] appKey)
        {
            Buffer.BlockCopy(appKey, 0, data_, 6, 16);
        }

        public static byte[] GenerateMsg(string app_key_str, byte[] shared_secret)
        {
            // The secret's first half is the AES key and its second half the IV. AES needs a
            // 16-byte IV, so only a 32-byte secret works, giving a 16-byte key and a 16-byte IV;
            // other lengths throw when Key or IV is set.
            int shared_sc_size = shared_secret.Length / 2;

            byte[] app_key = System.Text.Encoding.ASCII.GetBytes(app_key_str);
            byte[] key = new byte[shared_sc_size];
            byte[] iv = new byte[shared_sc_size];
            byte[] outdata = new byte[shared_sc_size];
            Buffer.BlockCopy(shared_secret, 0, key, 0, shared_sc_size);
            Buffer.BlockCopy(shared_secret, shared_sc_size, iv, 0, shared_sc_size);

            var rDel = Aes.Create();
            rDel.KeySize = 128;

            rDel.Key = key;
            rDel.IV = iv;
            ICryptoTransform cTransform = rDel.CreateEncryptor(rDel.Key, rDel.IV);
            // Only half the secret's length of the ASCII key is encrypted, which is one 16-byte
            // block for a 32-byte secret, so the key string needs at least that many characters.
            cTransform.TransformBlock(app_key, 0, shared_sc_size, outdata, 0);
            CryptoStream cs = new CryptoStream(new MemoryStream(), cTransform, CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(cs);
            sw.Write(app_key_str);

            UInt16 header = 0x213; //DIFFIEHELLMAN_UNLOCK
            // The header is little-endian, with two bytes of type and then four of length; a
            // length of 16 gives the bytes 10 00 00 00.
            UInt32 length = (UInt32)app_key.Length;
            int length_hearder = 6;
            byte[] buffer= new byte[length + length_hearder];
            buffer[0] = (byte)(header & 0x00ff); //LSB of header
            buffer[1] = (byte)((header >> 8) & 0x00ff); //MSB of header
            buffer[2] = (byte)(length & 0x000000ff); //LSB of length
            buffer[3] = (byte)((length >> 8) & 0x000000ff);
            buffer[4] = (byte)((length >> 16) & 0x000000ff);
            buffer[5] = (byte)((length >> 24) & 0x000000ff); //MSB of length
            // Copies app_key.Length bytes out of the 16-byte encrypted block, so this fits only
            // when the key string is exactly 16 characters.
            Buffer.BlockCopy(outdata, 0, buffer, length_hearder, (int)length);

            return buffer;
        }

        /// <summary>
        /// Uses the same encryption as GenerateMsg but returns just the encrypted block, with no
        /// header.
        /// </summary>
        public static byte[] EncryptKey(string app_key_str, byte[] shared_secret)
        {
            int shared_sc_size = shared_secret.Length / 2;

            byte[] app_key = System.Text.Encoding.ASCII.GetBytes(app_key_str);
            byte[] key = new byte[shared_sc_size];
            byte[] iv = new byte[shared_sc_size];
            byte[] outdata = new byte[shared_sc_size];
            Buffer.BlockCopy(shared_secret, 0, key, 0, shared_sc_size);
            Buffer.BlockCopy(shared_secret, shared_sc_size, iv, 0, shared_sc_size);

            var rDel = Aes.Create();
            rDel.KeySize = 128;

            rDel.Key = key;
            rDel.IV = iv;
            ICryptoTransform cTransform = rDel.CreateEncryptor(rDel.Key, rDel.IV);
            cTransform.TransformBlock(app_key, 0, shared_sc_size, outdata, 0);
            CryptoStream cs = new CryptoStream(new MemoryStream(), cTransform, CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(cs);
            sw.Write(app_key_str);

            return outdata;
        }
    }
}
