using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Defines a request that switches APIPA mode with one payload byte, and a reply whose single
    /// byte is read as a response code.
    /// </summary>
    class SetApipaModeMessage : Message
    {
        public SetApipaModeMessage(bool apipaMode) : this(null)
        {
            // Frame of 7 bytes; offset 6 holds 1 for on and 0 for off.
            Initialize((ushort)MessageType.SET_APIPA_MODE_REQ, 1);
            data_[6] = (apipaMode) ? (byte)1 : (byte)0;
        }

        public SetApipaModeMessage(byte[] bytes) : base(bytes)
        {
        }
    }

    class SetApipaModeResponse : Message
    {
        public SetApipaModeResponse() : this(null)
        {
            Initialize((ushort)MessageType.SET_APIPA_MODE_RSP,
                       sizeof(byte) //Response is 1 byte integer 
                       );
        }
        /// <summary>
        /// Only keeps the bytes; decoding waits until ResponseCode is read.
        /// </summary>
        public SetApipaModeResponse(byte[] bytes) : base(bytes)
        {

        }

        public ResponseCode ResponseCode
        {
            get
            {
                // A frame of 6 bytes or fewer, or a byte the enum does not define, gives
                // PARSING_ERROR instead of an undefined enum value.
                if (data_.Length >= 7 && System.Enum.IsDefined(typeof(DeviceInterfaceLib.Constants.ResponseCode), (int)this.ToByte(6)))
                    return (ResponseCode)this.ToByte(6);
                return ResponseCode.PARSING_ERROR;
            }
        }
    }
}
