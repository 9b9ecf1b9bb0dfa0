/*
 * Encodes and decodes the device identity response. Its 49-byte payload holds five fixed-width
 * text fields: name (20), serial (8), model (8), date (9) and hardware (4). SetDevice writes a
 * DeviceInfo into a freshly initialized buffer, and GetDevice reads one back using the same widths
 * and order.
 */
using System;
using System.Text;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    internal class GetDeviceInfoResponse : Message
    {
        // Implementation

        public GetDeviceInfoResponse()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_DEVICE_INFO_RSP, 49);
        }

        public GetDeviceInfoResponse(byte[] bytes)
            : base(bytes)
        {
        }

        public void SetDevice(DeviceInfo dev)
        {
            // Re-initializing first gives a buffer of the full payload size. A field shorter than
            // its slot leaves the rest of that slot as Initialize set it.
            Initialize((ushort)Constants.MessageType.GET_DEVICE_INFO_RSP, 49);

            // ASCII encoding yields one byte per character, so the string length equals the byte
            // count. Each copy is capped at its slot width, so a 25-character name keeps only its
            // first 20 characters.
            System.Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(dev.Name), 0, data_, PAYLOAD_OFFSET + 0, Math.Min(dev.Name.Length, 20));
            System.Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(dev.Serial), 0, data_, PAYLOAD_OFFSET + 20, Math.Min(dev.Serial.Length, 8));
            System.Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(dev.Model), 0, data_, PAYLOAD_OFFSET + 28, Math.Min(dev.Model.Length, 8));
            System.Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(dev.Date), 0, data_, PAYLOAD_OFFSET + 36, Math.Min(dev.Date.Length, 9));
            System.Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(dev.Hardware), 0, data_, PAYLOAD_OFFSET + 45, Math.Min(dev.Hardware.Length, 4));
        }

        public DeviceInfo GetDevice()
        {
            DeviceInfo device = new DeviceInfo();

            byte[] NameBytes = new byte[20];
            // The read offsets 6, 26, 34, 42 and 51 follow the same widths as SetDevice. Every NUL
            // is removed from each decoded string, not just trailing padding.
            System.Buffer.BlockCopy(data_, 6, NameBytes, 0, 20);
            device.Name = System.Text.Encoding.UTF8.GetString(NameBytes);
            device.Name = device.Name.Replace("\0", string.Empty);

            byte[] SerialBytes = new byte[8];
            System.Buffer.BlockCopy(data_, 26, SerialBytes, 0, 8);
            device.Serial = System.Text.Encoding.UTF8.GetString(SerialBytes);
            device.Serial = device.Serial.Replace("\0", string.Empty);

            byte[] ModelBytes = new byte[8];
            System.Buffer.BlockCopy(data_, 34, ModelBytes, 0, 8);
            device.Model = System.Text.Encoding.UTF8.GetString(ModelBytes);
            device.Model = device.Model.Replace("\0", string.Empty);

            byte[] DateBytes = new byte[9];
            System.Buffer.BlockCopy(data_, 42, DateBytes, 0, 9);
            device.Date = System.Text.Encoding.UTF8.GetString(DateBytes);
            device.Date = device.Date.Replace("\0", string.Empty);

            byte[] HardwareBytes = new byte[4];
            System.Buffer.BlockCopy(data_, 51, HardwareBytes, 0, 4);
            device.Hardware = System.Text.Encoding.UTF8.GetString(HardwareBytes);
            device.Hardware = device.Hardware.Replace("\0", string.Empty);
    

            return device;
        }
    }


}
