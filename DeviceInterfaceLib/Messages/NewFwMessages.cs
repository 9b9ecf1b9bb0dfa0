/*
 * Builds a firmware upload request and reads the one-byte result of the reply. The request is
 * sized from the file: one type byte and a 4-byte length come before the file bytes. Uploads over
 * USB are refused before sending.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Firmware;

namespace DeviceInterfaceLib.Messages
{
    class NewFwMessage : Message
    {
        /// <summary>
        /// Uses the parameterless base constructor, so the buffer comes only from Initialize.
        /// </summary>
        public NewFwMessage(byte[] fileBytes, FirmwareFileTypes file_type)
        {
            uint len = (uint)fileBytes.Length;

            // The payload is the file plus 5 bytes; for example, a 1000-byte file gives 1005 and a
            // 1011-byte frame. Layout: type byte at 6, length at 7-10, file from 11.
            uint msg_len = len + sizeof(byte) + sizeof(uint);
            this.Initialize((ushort)MessageType.NEW_FW_REQ, msg_len);

            int offset = 6;
            this.data_[offset] = (byte)file_type;
            offset++;
            this.SetField(len, offset);
            offset += sizeof(uint);
            Buffer.BlockCopy(fileBytes, 0, this.data_, offset, fileBytes.Length);
        }

        public override void ValidateCompatibility(DeviceInfo dev)
        {
            // The check runs only when both the device and its firmware are known; otherwise every
            // connection type passes.
            if (dev != null && dev.Firmware != null)
            {
                base.ValidateCompatibility(dev);

                // can't update fw through USB-HID!
                if (dev.ConnectionType == Networking.ConnectType.USB)
                {
                    throw new NotSupportedException("Fw Update not supported over USB-HID");
                }
            }
        }
    }

    class NewFwResponse : Message
    {
        public NewFwResponse() : this(null)
        {
            Initialize((ushort)MessageType.NEW_FW_RSP,
                       7);
        }
        public NewFwResponse(byte[] bytes) : base(bytes)
        {

        }

        public ResponseCode ResponseCode
        {
            get
            {
                // A frame shorter than 7 bytes, or a byte value the enum does not define, gives
                // PARSING_ERROR.
                if (data_.Length >= 7 && Enum.IsDefined(typeof(ResponseCode), (int)ToByte(6)))
                    return (ResponseCode)ToByte(6);
                return ResponseCode.PARSING_ERROR;
            }
        }
    }
}
