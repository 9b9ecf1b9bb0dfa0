/*
 * Builds the type 298 request: empty, parsed from bytes, or carrying a length-prefixed JSON
 * string.
 */
using System;


namespace DeviceInterfaceLib.Messages
{
    internal class GetSetKeyValuePairMessage : Message
    {
        public const ushort MyType = 298;

        public GetSetKeyValuePairMessage()
            : this((byte[])null)
        {
            Initialize(MyType, 4);
        }

        public GetSetKeyValuePairMessage(byte[] bytes)
            : base(bytes)
        {
        }

        public GetSetKeyValuePairMessage(string json)
        {
            // Size counts a 4-byte length at offset 6 plus text from offset 10; 20 characters give
            // 24.
            Initialize(MyType, (uint)(4 + json.Length));
            SetField(json.Length, 6);
            SetString(json, data_, 10, json.Length);
        }


    }
}
