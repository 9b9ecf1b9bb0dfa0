/*
 * Builds or wraps a host-alive frame with a 49-byte payload. The payload holds a 20-byte host name
 * at offset 6, a 20-byte target name at 26, an 8-byte serial at 46 and a group byte at 54, which
 * is the last byte of the 55-byte frame. The setters write ASCII at these fixed offsets and cut
 * each value to its field width.
 */
using System;
using System.Text;

namespace DeviceInterfaceLib.Messages
{
    class HostAliveMessage : Message
    {
        public HostAliveMessage() : this(null)
        {
            // This is always true here, since chaining with null clears the buffer; it fills in a
            // default host name.
            if (data_ == null)
            {
                Initialize((ushort)Constants.MessageType.HOST_ALIVE_EVENT_MSG,
                           7 + 42);
                string host_name = "PRIBEVIO SDK TEST";
                for (int i = 6; i < 6 + host_name.Length; ++i)
                {
                    data_[i] = (byte)host_name[i - 6];
                }
                // Zero-fills everything after the default name up to the end of the frame.
                for (int i = 6 + host_name.Length; i < 6 + 7 + 42; ++i)
                    data_[i] = 0;
            }
        }
        public HostAliveMessage(byte[] bytes) : base(bytes)
        {
        }

        public void setHostName(string name)
        {
            // Clears the whole field first, so a shorter name leaves no bytes from an earlier one.
            Array.Clear(data_, 6, 20);
            // The count is the character count capped at 20; ASCII gives one byte per character,
            // so the count matches the encoded length.
            System.Buffer.BlockCopy(Encoding.ASCII.GetBytes(name), 0,
                                    data_, 6, Math.Min(name.Length, 20));
        }

        public string getHostName()
        {
            byte[] buf = new byte[20];
            System.Buffer.BlockCopy(data_, 6, buf, 0, 20);
            // Replace drops every NUL, not only trailing ones.
            var retStr = System.Text.Encoding.UTF8.GetString(buf);
            // remove null chars from the end
            return retStr.Replace("\0", string.Empty);
        }

        public void setTargetName(string name)
        {
            // Copies at most 20 bytes and does not clear the field first, so bytes past the new
            // name's length stay as they were.
            System.Buffer.BlockCopy(Encoding.ASCII.GetBytes(name), 0,
                                    data_, 6 + 20, Math.Min(name.Length, 20));
        }

        public void setTargetSerial(string serial)
        {
            System.Buffer.BlockCopy(Encoding.ASCII.GetBytes(serial), 0,
                                    data_, 6 + 20 + 20, Math.Min(serial.Length, 8));
        }

        public void setGroup(byte group)
        {
            data_[54] = group;
        }
    }
}
