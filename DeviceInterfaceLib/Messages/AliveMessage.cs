/*
 * Packs a device's identity into fixed-width ASCII fields of an alive event and reads them back.
 * SetDevice writes the fields and a list of 16-bit values, and GetDevice rebuilds a DeviceInfo
 * from the same offsets, so the two must change together when the layout changes.
 */
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Structures;
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceInterfaceLib.Messages
{
    class AliveMessage : Message
    {
        const int Len_Name = 20;
        const int Len_Serial = 8;
        const int Len_Model = 8;
        const int Len_Date = 9;
        const int Len_Hardware = 4;
        /// <summary>
        /// Builds an empty alive event with an 83-byte payload for SetDevice to fill.
        /// </summary>
        public AliveMessage() : this((byte[])null)
        {
            Initialize((int)Constants.MessageType.GCQ_ALIVE_EVENT_MSG, 83);
        }
        public AliveMessage(byte[] bytes) : base(bytes) { }
        #region Methods
        public void SetDevice(DeviceInfo dev)
        {
            // Fields sit back to back after the 6-byte header: name 6–25, serial 26–33, model
            // 34–41, date 42–50, hardware 51–54. Longer strings are cut, so a 25-character name
            // keeps its first 20, and shorter ones leave the rest of their field as it was.
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(dev.Name), 0, data_, 6,    Math.Min(dev.Name.Length,     Len_Name));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(dev.Serial), 0, data_, 26,  Math.Min(dev.Serial.Length,   Len_Serial));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(dev.Model), 0, data_, 34,   Math.Min(dev.Model.Length,    Len_Model));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(dev.Date), 0, data_, 42,    Math.Min(dev.Date.Length,     Len_Date));
            Buffer.BlockCopy(Encoding.ASCII.GetBytes(dev.Hardware), 0, data_, 51, Math.Min(dev.Hardware.Length, Len_Hardware));
            data_[55] = (byte)dev.ConnectionType; // Connection type.
            // Number of possible ip addresses...
            var ips = dev.Aux2 as List<int>;
            // Aux2 must hold a List<int>, because any other value makes the as-cast null and this
            // line throws. The count is a single byte, so more than 255 entries wrap.
            data_[56] = (byte)ips.Count;
            for(int i=0;i<ips.Count;i++)
            {
                // Each value is stored low byte first and keeps only its lower 16 bits, so 0x1234
                // puts 0x34 at 57 and 0x12 at 58.
                data_[i * 2 + 57] = (byte)(ips[i] & 0x00FF);
                data_[i*2 + 58] = (byte)((ips[i] &0xFF00)>>8); 
            }
        }
        public DeviceInfo GetDevice()
        {
            DeviceInfo dev = new DeviceInfo();
            byte[] name = new byte[Len_Name];
            Buffer.BlockCopy(data_, 6, name, 0, Len_Name);
            // Reads the whole fixed width and strips the NUL padding, so a 5-letter name followed
            // by zeros comes back as 5 characters.
            dev.Name = Encoding.UTF8.GetString(name).Replace("\0", String.Empty);

            byte[] serial = new byte[Len_Serial];
            Buffer.BlockCopy(data_, 26, serial, 0, Len_Serial);
            dev.Serial = Encoding.UTF8.GetString(serial).Replace("\0", String.Empty);

            byte[] model = new byte[Len_Model];
            Buffer.BlockCopy(data_, 34, model, 0, Len_Model);
            dev.Model = Encoding.UTF8.GetString(model).Replace("\0", String.Empty);

            byte[] date = new byte[Len_Date];
            Buffer.BlockCopy(data_, 42, date, 0, Len_Date);
            dev.Date = Encoding.UTF8.GetString(date).Replace("\0", String.Empty);

            byte[] hardware = new byte[Len_Hardware];
            Buffer.BlockCopy(data_, 51, hardware, 0, Len_Hardware);
            dev.Hardware = Encoding.UTF8.GetString(hardware).Replace("\0", String.Empty);

            byte conType = data_[55];
            // Byte 55 maps 0, 1 and 2 to Ethernet, Wifi and WifiDirect. Any other value is logged
            // and marked undefined rather than failing.
            if (conType == 0) { dev.ConnectionType = ConnectType.Ethernet; }
            else if (conType == 1) { dev.ConnectionType = ConnectType.Wifi; }
            else if (conType == 2) { dev.ConnectionType = ConnectType.WifiDirect; }
            else
            {
                Logger.Debug("Unusual ConnectType reported: " + conType.ToString());
                dev.ConnectionType = ConnectType.ConnectionUndefined;
            }

            // Now handle IP addresses
            List<int> ips = new List<int>();
            int num = data_[56];
            for (int i = 0; i < num; i++)
            {
                ips.Add(data_[i * 2 + 57] | data_[i * 2 + 58] << 8);
            }
            dev.Aux2 = ips;
            return dev;
        }
        #endregion
    }
}
