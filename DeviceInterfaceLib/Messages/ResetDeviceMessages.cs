using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Defines a device reset request with no payload and a reply carrying a single 32-bit result
    /// word at offset 6.
    /// </summary>
    class ResetDeviceMessage : Message
    {
        public ResetDeviceMessage() : this(null)
        {
            Initialize((ushort)MessageType.RESET_GCQ_REQ,
                       0);
        }

        public ResetDeviceMessage(byte[] bytes) : base(bytes)
        {
        }

        
    }
    class ResetDeviceResponse : Message
    {
        public ResetDeviceResponse() : this(null)
        {
            // A 4-byte payload gives a 10-byte frame.
            Initialize((ushort)MessageType.RESET_GCQ_RSP,
                       4);
        }

        public ResetDeviceResponse(byte[] bytes) : base(bytes)
        {
        }
        public ResetData GetResetResponse()
        {
            ResetData ret = new ResetData();
            int offset = 6;
            // Stored without interpretation, read in host byte order; a shorter frame makes
            // BlockCopy throw.
            ret.Result = ToUInt32(offset);
            return ret;
        }

        
    }
}
