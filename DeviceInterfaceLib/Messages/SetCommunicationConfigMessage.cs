using DeviceInterfaceLib.Constants;
using System;
using System.Text;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Layout from offset 6: interface (1 byte), disable flag (1), SSID (33), PSK (65),
    /// remove-network flag (1).
    /// </summary>
    class SetCommunicationConfigMessage : Message
    {
        public SetCommunicationConfigMessage()
            : this(null)
        {
            // 1 + 100 = 101 bytes. Interface and disable take offsets 6 and 7, SSID takes 8..40,
            // PSK takes 41..105, and remove takes 106.
            Initialize((ushort)MessageType.SET_COMMUNICATION_CONFIG_REQ, 1 + 100);
        }
        public SetCommunicationConfigMessage(byte[] bytes) : base(bytes)
        {
        }

        public void SetInterface(byte connectType)
        {
            data_[6] = connectType;
        }
        public void SetDisableInterface(bool disableInterface)
        {
            data_[7] = (byte)((disableInterface) ? 0x01 : 0x00);
        }

        public void SetRemoveNetwork(bool removeNetwork)
        {
            // 106 is the last payload byte, because 6 + 101 - 1 = 106.
            data_[106] = (byte)((removeNetwork) ? 0x01 : 0x00);
        }

        public void SetSSID(string ssid)
        {
            // Clear the SSID array
            Byte[] ssidArray = new Byte[33];
            Array.Clear(ssidArray, 0, ssidArray.Length);
            // Put the SSID on our field. Make sure the string length is less then the array size.
            Byte[] ssidBytes = Encoding.UTF8.GetBytes(ssid);
            // At most 32 bytes are copied, so the 33rd byte stays zero. A longer name is cut at 32
            // UTF-8 bytes, which can split a multi-byte character.
            Int32 ssidBytesCopy = Math.Min(ssidBytes.Length, 32);
            if (ssidBytesCopy > 0)
                Buffer.BlockCopy(ssidBytes, 0, ssidArray, 0, ssidBytesCopy);

            // All 33 bytes are always written, so a shorter or empty SSID overwrites whatever was
            // at offsets 8..40.
            Buffer.BlockCopy(ssidArray, 0, data_, 8, ssidArray.Length);
        }

        public void SetPsk(string psk)
        {
            Byte[] pskArray = new Byte[65];
            Array.Clear(pskArray, 0, pskArray.Length);
            // Put the PSK on our field. Make sure the string length is less then the array size.
            Byte[] pskBytes = Encoding.UTF8.GetBytes(psk);
            // At most 64 bytes are copied, so the last of the 65 bytes stays zero.
            Int32 pskBytesCopy = Math.Min(pskBytes.Length, 64);
            if (pskBytesCopy > 0)
                Buffer.BlockCopy(pskBytes, 0, pskArray, 0, pskBytesCopy);

            // The PSK field starts at 41, right after the SSID field (8 + 33). All 65 bytes are
            // always written.
            Buffer.BlockCopy(pskArray, 0, data_, 41, pskArray.Length);
        }


    }
    class SetCommunicationConfigResponse : Message
    {
        public SetCommunicationConfigResponse()
            : this(null)
        {
            Initialize((ushort)MessageType.SET_COMMUNICATION_CONFIG_RSP, 1);
        }
        public SetCommunicationConfigResponse(byte[] bytes) : base(bytes)
        {
        }

        public ResponseCode ResponseCode
        {
            get
            {
                // Check if the first byte is a valid response code that we know.
                if ((data_.Length >= 7) && Enum.IsDefined(typeof(ResponseCode), (int)ToByte(6)))
                    return (ResponseCode)ToByte(6);
                else
                {
                    // Don't have a valid response code, so checking for a text string reason
                    int lenOfResp = data_.Length - 6;
                    // The payload after offset 6 is decoded as UTF-8 text with NUL characters
                    // removed.
                    Byte[] responseBytes = new byte[lenOfResp];
                    Buffer.BlockCopy(data_, 6, responseBytes, 0, lenOfResp);
                    string rawReason = Encoding.UTF8.GetString(responseBytes).Replace("\0", string.Empty);
                    // The text string reason is not used; parsing failed is returned
                    return ResponseCode.PARSING_ERROR;
                }
            }
        }
    }
}
