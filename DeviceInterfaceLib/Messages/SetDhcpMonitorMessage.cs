/*
 * Defines a one-byte request that switches DHCP monitor mode on or off, and its response, whose
 * byte at offset 6 is read as a ResponseCode.
 */
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using System;

namespace DeviceInterfaceLib.Messages
{
    class SetDhcpMonitorMessage : Message
    {
        public SetDhcpMonitorMessage(bool dhcpMonitor)
            : this(null)
        {
            Initialize((ushort)MessageType.SET_DHCP_MONITOR_MODE_REQ, 1);
            // The flag is encoded as 1 for true and 0 for false.
            data_[6] = dhcpMonitor ? (byte)1 : (byte)0;
        }
        public SetDhcpMonitorMessage(byte[] bytes) : base(bytes)
        {
        }
    }
    class SetDhcpMonitorResponse : Message
    {
        public SetDhcpMonitorResponse()
            : this(null)
        {
            Initialize((ushort)MessageType.SET_DHCP_MONITOR_MODE_RSP, 1);
        }
        public SetDhcpMonitorResponse(byte[] bytes) : base(bytes)
        {
        }

        public ResponseCode ResponseCode
        {
            get
            {
                // Falls back to PARSING_ERROR when the message has fewer than seven bytes or the
                // status byte is not a defined ResponseCode value.
                if ((data_.Length >= 7) && Enum.IsDefined(typeof(ResponseCode), (int)ToByte(6)))
                    return (ResponseCode)ToByte(6);
                else
                    return ResponseCode.PARSING_ERROR;
            }
        }
    }
}
