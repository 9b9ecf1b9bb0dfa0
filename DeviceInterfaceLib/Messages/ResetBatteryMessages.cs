using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Defines a battery reset request with no payload and a reply whose status is one 32-bit word
    /// at offset 6.
    /// </summary>
    class ResetBatteryMessage : Message
    {
        /// <summary>
        /// The parameterless base constructor leaves no buffer, and Initialize builds the 6-byte
        /// frame.
        /// </summary>
        public ResetBatteryMessage()
        {
            Initialize((ushort)MessageType.RESET_BATTERY_REQ,
                       0);
        }

        public ResetBatteryMessage(byte[] bytes) : base(bytes)
        {
        }
    }

    class ResetBatteryResponse : Message
    {
        public ResetBatteryResponse()
        {
            Initialize((ushort)MessageType.RESET_BATTERY_RSP,
                       4);
        }

        public ResetBatteryResponse(byte[] bytes) : base(bytes)
        {
        }

        public BatteryReset GetResetInfo()
        {
            BatteryReset ret = new BatteryReset();
            int offset = 6;
            // Read in host byte order; the frame needs at least 10 bytes.
            ret.status = ToUInt32(offset);
            return ret;
        }
    }
}
