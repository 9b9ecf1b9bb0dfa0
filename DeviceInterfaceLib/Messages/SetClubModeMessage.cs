/*
 * Defines the club mode request, whose enable flag is the byte at offset 6, and its response,
 * whose result is a 32-bit value read and written at offset 6; both are initialized with length 4.
 */
using System;

namespace DeviceInterfaceLib.Messages
{
    class SetClubModeMessage : Message
    {
        public SetClubModeMessage()
            : this(null)
        {
            Initialize((ushort)Constants.MessageType.SET_CLUB_MODE_REQ, 4);
        }
        public SetClubModeMessage(byte[] bytes) : base(bytes)
        {
        }

        public bool IsClubEnabled
        {
            get
            {
                // Only the exact value 1 reads as enabled, so a byte of 2 reads false.
                return data_[6] == 0x1;
            }
            set
            {
                data_[6] = Convert.ToByte(value);
            }
        }
    }
    class SetClubModeResponse : Message
    {
        public SetClubModeResponse()
            : this(null)
        {
            Initialize((ushort)Constants.MessageType.SET_CLUB_MODE_RSP, 4);
        }
        public SetClubModeResponse(byte[] bytes) : base(bytes)
        {
        }

        public uint Result
        {
            get
            {
                return ToUInt32(6, false);
            }
            set
            {
                // Writes the same offset that the getter reads, so a value set here reads back
                // unchanged.
                SetField(value, 6);
            }
        }

    }
}
