/*
 * Requests putting mode, then reads or writes it as byte 6, the one-byte payload of the reply.
 */
using DeviceInterfaceLib.Constants;

namespace DeviceInterfaceLib.Messages
{
    class GetPuttingModeMessage : Message
    {
        public GetPuttingModeMessage() : this(null) {
            Initialize((ushort)MessageType.GET_PUTT_MODE_REQ, 0);
        }

        public GetPuttingModeMessage(byte[] bytes) : base(bytes) { }
    }

    class GetPuttingModeResponse : Message
    {
        public GetPuttingModeResponse() : this(null)
        {
            Initialize((ushort)MessageType.GET_PUTT_MODE_RSP, 1);
        }

        public GetPuttingModeResponse(byte[] bytes) : base(bytes) { }

        public bool IsPuttingEnabled {
            get {
                // Only the value 1 reads as enabled; any other byte, including 2, reads as false.
                return data_[6] == 1;
            }
            set {
                data_[6] = (byte)(value ? 1 : 0);
            }
        }
    }
}
