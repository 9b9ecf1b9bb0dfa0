/*
 * Reads the type 4394 reply: a result byte at offset 6, then a length and JSON text.
 */
using System;

namespace DeviceInterfaceLib.Messages
{
    internal class GetSetKeyValuePairResponse : Message
    {
        public const ushort MyType = 4394;

        public GetSetKeyValuePairResponse()
            : this((byte[])null)
        {
            Initialize(MyType, 5);
        }

        public GetSetKeyValuePairResponse(byte[] bytes)
            : base(bytes)
        {
        }

        public byte Result() { return ToByte(6); }

        public string GetJson()
        {
             // Length read at offset 7 sizes the string that starts at offset 11, just past its
             // four bytes.
             UInt32 len= ToUInt32(7, false);
            return GetString(11, (int)len);
        }
    }
}
