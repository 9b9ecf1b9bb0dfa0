/*
 * Splits a device assertion event into an 8-byte code and a description that runs to the end of
 * the message.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class DeviceAssertedMessage : Message
    {
        public DeviceAssertedMessage() : this((byte[])null)
        {
            Initialize((int)Constants.MessageType.DEVICE_ASSERTED_EVENT, 0);
        }
        public DeviceAssertedMessage (byte[] bytes) : base(bytes) { }

        public DeviceAssertion GetDeviceAssertion ()
        {
            var data = new DeviceAssertion();

            int index = 6;

            byte[] code = new byte[8];
            Buffer.BlockCopy(data_, index, code, 0, 8);
            data.Code = Encoding.UTF8.GetString(code).Replace("\0", string.Empty);

            index += 8;

            // The description takes every byte after the code, so its length comes from the
            // buffer, not the header, and NUL bytes are stripped from both strings. A message
            // shorter than 14 bytes makes len negative, and the allocation throws.
            int len = data_.Length - index;
            byte[] description = new byte[len];
            Buffer.BlockCopy(data_, index, description, 0, len);
            data.Description = Encoding.UTF8.GetString(description).Replace("\0", string.Empty);

            return data;
        }
    }
}
