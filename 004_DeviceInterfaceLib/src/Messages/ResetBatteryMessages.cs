using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    class ResetBatteryMessage : Message
    {
        public ResetBatteryMessage()
        {
            Initialize((ushort)MessageType.RST_BATTERY,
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
            Initialize((ushort)MessageType.RST_BATTERY_RESP,
                       4);
        }

        public ResetBatteryResponse(byte[] bytes) : base(bytes)
        {
        }

        public BatteryReset GetResetInfo()
        {
            BatteryReset ret = new BatteryReset();
            int offset = 6;
            ret.status = ToUInt32(offset);
            return ret;
        }
    }
}
