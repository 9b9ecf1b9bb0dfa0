using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Defines a request that turns alignment stick mode on or off with one payload byte, and a
    /// reply that reports a one-byte response code.
    /// </summary>
    class SetAlignmentStickModeMessage : Message
    {
        public SetAlignmentStickModeMessage(bool alignmentStickMode) : this(null)
        {
            Initialize((ushort)MessageType.SET_ALIGNMENT_STICK_MODE_REQ,
                       1);
            // 1 for on and 0 for off, at offset 6.
            data_[6] = (alignmentStickMode) ? (byte)1 : (byte)0;
        }

        public SetAlignmentStickModeMessage(byte[] bytes) : base(bytes)
        {
        }
    }

    class SetAlignmentStickModeResponse : Message
    {
        public SetAlignmentStickModeResponse() : this(null)
        {
            // The payload is a single response byte.
            Initialize((ushort)MessageType.SET_ALIGNMENT_STICK_MODE_RSP,
                        1);
        }

        public SetAlignmentStickModeResponse(byte[] bytes) : base(bytes)
        {
        }

        public ResponseCode ResponseCode
        {
            get
            {
                // Needs a 7-byte frame and a byte the enum defines; otherwise the getter returns
                // PARSING_ERROR.
                if (data_.Length >= 7 && System.Enum.IsDefined(typeof(ResponseCode), (int)this.ToByte(6)))
                    return (ResponseCode)this.ToByte(6);
                return ResponseCode.PARSING_ERROR;
            }
        }
    }
}
