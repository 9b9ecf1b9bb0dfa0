/*
 * Defines the Wi-Fi status request, which has no payload, and the reply that parses a channel
 * number and an IP address text once, when it is built. IsSuccess and GetData only report what
 * that constructor stored.
 */
using System;
using DeviceInterfaceLib.Structures;
using System.Text;

namespace DeviceInterfaceLib.Messages
{
    class GetWifiStatusMessage : Message
    {
        public GetWifiStatusMessage() : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_WIFI_STATUS_REQ,
                       0);
        }
        public GetWifiStatusMessage(byte[] bytes) : base(bytes)
        {
        }
    }

    class GetWifiStatusResponse : Message
    {
        /// <summary>
        /// Fixed width of the ASCII address field; shorter addresses are padded with NUL bytes.
        /// </summary>
        const int IP_ADDR_LEN = 16;
        WifiStatusData m_wifi_data = new WifiStatusData();

        /// <summary>
        /// Calls the base constructor directly, so the byte-array parsing below does not run for an
        /// outgoing frame.
        /// </summary>
        public GetWifiStatusResponse() : base(null)
        {
            Initialize((ushort)Constants.MessageType.GET_WIFI_STATUS_RSP,
                       0);
        }

        public GetWifiStatusResponse(byte[] rcvd_data) : base(rcvd_data)
        {
            m_wifi_data.is_valid = false;
            // The frame needs 23 bytes: 6 header bytes, 1 channel byte and 16 address bytes;
            // anything shorter leaves is_valid false.
            if (rcvd_data.Length >= 6 + 1 + IP_ADDR_LEN)
            {
                int offset = 6;
                m_wifi_data.rf_channel=rcvd_data[offset];
                offset++;
                // Trim removes NUL padding from both ends, so a 16-byte field holding 13
                // characters and 3 NULs yields a 13-character string.
                m_wifi_data.ip_address = Encoding.ASCII.GetString(rcvd_data, offset, IP_ADDR_LEN).Trim('\0');
                m_wifi_data.is_valid = true;
            }
        }

        /// <summary>
        /// True only when the constructor found a long enough frame.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                return m_wifi_data.is_valid;
            }
        }

        public WifiStatusData GetData()
        { 
            return m_wifi_data;
        }
    }
}
