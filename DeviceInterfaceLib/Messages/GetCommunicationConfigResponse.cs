/*
 * Parses a communication config response: a 16-bit length at index 6, followed by JSON text that
 * runs to the end of the buffer.
 */
using System;
using System.Text;

namespace DeviceInterfaceLib.Messages
{
    internal class GetCommunicationConfigResponse : Message
    {
        // Properties

        public ushort JsonLength { get; private set; }
        public byte[] JsonBytes { get; private set; }
        public string Json { get; private set; }

        // Implementation

        public GetCommunicationConfigResponse()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_COMMUNICATION_CONFIG_RSP, 0);
        }

        public GetCommunicationConfigResponse(byte[] bytes)
            : base(bytes)
        {
            // The parameterless constructor chains here with null before calling Initialize. This
            // early return leaves all three properties unset in that case.
            if (bytes == null)
            {
                return;
            }

            int pos = 6;
            int length = 2;

            JsonLength = ToUInt16(pos, false);
            pos += length;

            // The copy takes every remaining byte rather than JsonLength of them. For example, a
            // 20-byte buffer gives 12 JSON bytes starting at index 8.
            length = bytes.Length - pos;

            JsonBytes = new byte[length];
            System.Buffer.BlockCopy(bytes, pos, JsonBytes, 0, length);

            Json = System.Text.Encoding.UTF8.GetString(JsonBytes);
            // NUL padding and all backslashes are stripped from the decoded text.
            Json = Json.Replace("\0", string.Empty);
            Json = Json.Replace("\\", string.Empty);
        }
    }
}
