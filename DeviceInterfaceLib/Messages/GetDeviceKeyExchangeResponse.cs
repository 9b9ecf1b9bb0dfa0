/*
 * Parses a key exchange response into fixed fields followed by a JSON tail. The fields are a
 * 16-bit length at index 6, a 32-byte session key and two 64-byte NUL-padded identifier strings;
 * the JSON runs to the end of the buffer. DeviceKey is then taken from the JSON's DeviceKey entry.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DeviceInterfaceLib.Messages
{
    internal class GetDeviceKeyExchangeResponse : Message
    {
        // Properties

        public ushort JsonLength { get; private set; }
        public byte[] SessionKeyBytes { get; private set; }
        public byte[] DeviceIDBytes { get; private set; }
        public string DeviceID { get; private set; }
        public byte[] PLDeviceIDBytes { get; private set; }
        public string PLDeviceID { get; private set; }
        public byte[] JsonBytes { get; private set; }
        public string Json { get; private set; }
        public string DeviceKey { get; private set; }

        // Implementation

        public GetDeviceKeyExchangeResponse()
            : this(null)
        {
            Initialize(4661, 1024);
        }

        public GetDeviceKeyExchangeResponse(byte[] bytes)
            : base(bytes)
        {
            // This check is needed because the parameterless constructor chains here with null;
            // every property then stays unset.
            if (bytes == null)
            {
                return;
            }

            int pos = 6;
            int length = 2;

            JsonLength = ToUInt16(pos, false);
            pos += length;

            // Offsets: session key at 8, DeviceID at 40, PLDeviceID at 104, JSON from 168.
            length = 32;
            SessionKeyBytes = new byte[length];
            System.Buffer.BlockCopy(bytes, pos, SessionKeyBytes, 0, length);

            pos += length;
            length = 64;
            DeviceIDBytes = new byte[length];
            System.Buffer.BlockCopy(bytes, pos, DeviceIDBytes, 0, length);
            DeviceID = System.Text.Encoding.UTF8.GetString(DeviceIDBytes);
            DeviceID = DeviceID.Replace("\0", string.Empty);

            pos += length;
            length = 64;
            PLDeviceIDBytes = new byte[length];
            System.Buffer.BlockCopy(bytes, pos, PLDeviceIDBytes, 0, length);
            PLDeviceID = System.Text.Encoding.UTF8.GetString(PLDeviceIDBytes);
            PLDeviceID = PLDeviceID.Replace("\0", string.Empty);

            pos += length;
            // The JSON length is whatever remains after offset 168, not JsonLength.
            length = bytes.Length - pos;
            JsonBytes = new byte[length];
            System.Buffer.BlockCopy(bytes, pos, JsonBytes, 0, length);
            Json = System.Text.Encoding.UTF8.GetString(JsonBytes);
            Json = Json.Replace("\0", string.Empty);
            Json = Json.Replace("\\", string.Empty);
            // A parse failure or a missing DeviceKey entry is logged at debug level and leaves
            // DeviceKey null. The properties already filled keep their values.
            try
            {
                JObject obj;
                obj = JObject.Parse(Json);
                DeviceKey = obj["DeviceKey"].ToObject<string>();
            }
            catch (Exception e)
            {
                Logger.Debug("GetDeviceKeyExchangeResponse: Exception parsing Json for DeviceKey: " + e, null);
            }
        }
    }
}
