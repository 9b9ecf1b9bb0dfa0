/*
 * Holds one protocol frame as a raw byte array and gives typed access to it. Each frame starts
 * with a 6-byte header: a 16-bit message type at bytes 0-1 and a 32-bit payload length at bytes
 * 2-5, both least significant byte first, followed by the payload. Derived classes either wrap
 * received bytes through the byte-array constructor, or call Initialize to build an outgoing frame
 * and then read and write payload fields at fixed offsets with the To* and SetField helpers. Data
 * returns the very array these helpers work on. ValidateCompatibility lets a subclass check a
 * device's connection and firmware.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Firmware;

namespace DeviceInterfaceLib.Messages
{
    public class Message
    {
        /// <summary>
        /// The whole frame, header included; null until bytes are passed in or Initialize runs.
        /// </summary>
        protected byte[] data_;

        // Header Constants
        public const int HeaderSize = 6; // (Unitless)
        public const int HeaderTypeOffset = 0;
        public const int HeaderTypeSize = 2;
        public const int HeaderSizeOffset = HeaderTypeOffset + HeaderTypeSize;
        public const int HeaderSizeSize = 4;
        public const int DataOffset = HeaderSizeOffset + HeaderSizeSize;
        public const int PAYLOAD_OFFSET = DataOffset;
        public const int Len_Header = DataOffset;

        // Constants
        public const uint AppKeySize = 16; // 16 bytes
        public const ushort MultiPacket = 0xF00D;
        /// <summary>
        /// Bit 15 of a type value; the mask below keeps the other 15 bits.
        /// </summary>
        public const ushort Encrypted = 0x8000;
        public const ushort EncryptedMask = 0x7FFF;

        public Message(byte[] bytes)
        {
            data_ = bytes;
        }

        public Message()
        {
            data_ = null;
        }

        public ushort Type()
        {
            if (data_ == null)
                return 0;
            // Little-endian: bytes 0x34, 0x12 give type 0x1234. A null buffer gives 0.
            return (ushort)(((data_[HeaderTypeOffset + 1]) << 8) + data_[HeaderTypeOffset]);
        }

        MessageType GetMessageType()
        {
            ushort type = Type();
            // Type values the enum does not define map to INVALID_MSG_ID, so callers can tell them
            // apart.
            if(Enum.IsDefined(typeof(MessageType), type))
                return (MessageType)type;
            return MessageType.INVALID_MSG_ID;
        }

        public string GetMessageTypeString()
        {
            MessageType msgtype = GetMessageType();
            if (msgtype == MessageType.INVALID_MSG_ID)
                return "0X" + Type().ToString("X");
            return msgtype.ToString();
        }

        public uint SizeFromHeader()
        {
            if (data_ == null)
                return 0;
            // Reads the payload length least significant byte first; for example, bytes 0x14, 0,
            // 0, 0 give 20. This is the length without the header, as Initialize writes it.
            return (uint)(data_[HeaderSizeOffset + 3]) << 24 | 
                                (uint)(data_[HeaderSizeOffset + 2]) << 16 | 
                                (uint)(data_[HeaderSizeOffset + 1]) << 8 |
                                (uint)(data_[HeaderSizeOffset    ]) << 0;
        }

        /// <summary>
        /// Replaces any existing buffer with a zeroed array of sz + 6 bytes and writes the header;
        /// sz is the payload length only.
        /// </summary>
        public void Initialize(ushort type, uint sz)
        {
            data_ = new byte[sz + HeaderSize];
            data_[HeaderTypeOffset + 0] = (byte)((type >> 0) & 0xFF);
            data_[HeaderTypeOffset + 1] = (byte)((type >> 8) & 0xFF);
            data_[HeaderSizeOffset + 0] = (byte)((sz >> 0) & 0xFF);
            data_[HeaderSizeOffset + 1] = (byte)((sz >> 8) & 0xFF);
            data_[HeaderSizeOffset + 2] = (byte)((sz >> 16) & 0xFF);
            data_[HeaderSizeOffset + 3] = (byte)((sz >> 24) & 0xFF);
        }

        /// <summary>
        /// The bytes are copied and read in host byte order unless swapBytes reverses them first.
        /// The same pattern holds for the other To* readers below.
        /// </summary>
        public float ToFloat(int offset, bool swapBytes = false)
        {
            byte[] result = new byte[4];
            Buffer.BlockCopy(data_, offset, result, 0, 4);
            if (swapBytes)
                Array.Reverse(result);
            return BitConverter.ToSingle(result, 0);
        }

        public int ToInt32(int offset, bool swapBytes = false)
        {
            byte[] result = new byte[4];
            Buffer.BlockCopy(data_, offset, result, 0, 4);
            if (swapBytes)
                Array.Reverse(result);
            return BitConverter.ToInt32(result, 0);
        }

        public byte ToByte(int offset)
        {
            return data_[offset];
        }

        public uint ToUInt32(int offset, bool swapBytes = false)
        {
            byte[] result = new byte[4];
            Buffer.BlockCopy(data_, offset, result, 0, 4);
            if (swapBytes)
                Array.Reverse(result);
            return BitConverter.ToUInt32(result, 0);
        }

        public ushort ToUInt16(int offset, bool swapBytes = false)
        {
            byte[] result = new byte[2];
            Buffer.BlockCopy(data_, offset, result, 0, 2);

            if (swapBytes)
            {
                Array.Reverse(result);
            }

            return BitConverter.ToUInt16(result, 0);
        }

        public short ToInt16(int offset, bool swapBytes = false)
        {
            byte[] result = new byte[2];
            Buffer.BlockCopy(data_, offset, result, 0, 2);

            if (swapBytes)
            {
                Array.Reverse(result);
            }
            
            return BitConverter.ToInt16(result, 0);
        }


        /// <summary>
        /// The SetField overloads write in host byte order and have no swap option, so they match
        /// the To* readers only when those are called with swapBytes false.
        /// </summary>
        public void SetField(float val, int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, this.data_, offset, 4);
        }

        public void SetField(int val, int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, this.data_, offset, 4);
        }

        public void SetField(uint val, int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, this.data_, offset, 4);
        }

        public void SetField(ushort val, int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, this.data_, offset, 2);
        }

        public void SetField(short val, int offset)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, this.data_, offset, 2);
        }

        /// <summary>
        /// Copies exactly length bytes from the UTF-8 encoding, so length must not exceed the
        /// encoded size or BlockCopy throws; shorter strings need padding by the caller.
        /// </summary>
        public void SetString(string val, byte[] dest, int offset, int length)
        {
            Buffer.BlockCopy(System.Text.Encoding.UTF8.GetBytes(val), 0, dest, offset, length);
        }

        public string GetString(int offset, int length)
        {
            return System.Text.Encoding.UTF8.GetString(data_, offset, length);
        }

        public static int Sizeof(Type type)
        {
            // Unmanaged marshalled size of the type, which can differ from its managed layout.
            return System.Runtime.InteropServices.Marshal.SizeOf(type);
        }

        /// <summary>
        /// Returns the internal array itself, so changes made by the caller change this message.
        /// </summary>
        public byte[] Data()
        {
            return data_;
        }

        /// <summary>
        /// Does nothing here; overrides throw or assert when the device cannot handle the message.
        /// </summary>
        public virtual void ValidateCompatibility(DeviceInfo dev)
        {
            //Override by messages to check compatibility
        }
    }
}
