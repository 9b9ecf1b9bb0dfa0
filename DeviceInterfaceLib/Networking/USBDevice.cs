using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Messages;

namespace DeviceInterfaceLib.Networking
{
    /// <summary>
    /// A device reached over HID. Info.Aux1 holds the HidDevice and Info.Aux2 the open HidStream,
    /// through the Device and Stream properties.
    /// </summary>
    class USBDevice : Device
    {
        const int usbVID_ = 0x2C79;
        const int usbGCQPID_ = 0x120;
        const int usbGCHPID_ = 0x130;
        const int usbPLMPID_ = 0x140;
        const int usbLCHPID_ = 0x150;
        const int usbGC5PID_ = 0x160;

        #region Objects
        volatile bool connected_ = false;
        const byte reportID_ = 0x3F;
        const int bufferLen_ = 64;      //The size of the HID IO
        /// <summary>
        /// Each report is reportID_ plus 63 bytes. A multi-packet report spends hdr (6) of those on
        /// its own header, which leaves 57 bytes of payload.
        /// </summary>
        const uint hdr = 6;
        byte[] multibuild_ = new byte[0];
        byte[] buffer_ = new byte[bufferLen_];
        /// <summary>
        /// Starting at int.MaxValue makes packetnum_ + 1 wrap to int.MinValue, so the first
        /// fragment ever received never looks consecutive and always starts a fresh buffer.
        /// </summary>
        int packetnum_ = int.MaxValue; // make this larger on default than can be gotten...
        #endregion



        internal USBDevice(DeviceInfo info) : base(info) { }

        #region Methods
        public override bool Connect()
        {
            try
            {
                if (Device == null) { return false; }
                if (Stream == null)
                {
                    // Stream may already be open, because GetDevices leaves the probe stream in
                    // Aux2.
                    Stream = Device.Open();
                    if (Stream == null) { return false; }
                }

                // Start reading from device.
                Stream.BeginRead(buffer_, 0, bufferLen_, ReadCallback, null);
                // Set before base.Connect because Send returns silently while IsConnected is
                // false. If base.Connect fails, the GetVersionMessage below is dropped.
                connected_ = true;
                connected_ = base.Connect();
                Send(new GetVersionMessage());
                return connected_;
            }
            catch { }
            return false;
        }
        internal override void CloseProtocol()
        {
            // A null Stream also stops ReadCallback from posting another read.
            if (Stream != null){
                Stream.Close();
                Stream = null;
            }
            base.CloseProtocol();
        }
        public override bool IsConnected() { return (Device != null && Stream != null && connected_); }
        internal override void Send(Message message)
        {
            try
            {
                if (!(IsConnected())) { return; }
                // Calculate the number of packets we need to send... 57 is the payload we can send in one package
                uint len = message.SizeFromHeader() + hdr;
                uint payload_len = bufferLen_ - 1 - hdr;  // 57
                uint packetnum = (len + payload_len - 1) / payload_len;
                int current_pos = 0;
                byte[] dt = message.Data();
                if (packetnum == 1)
                {
                    // APIToHID throws for more than 63 bytes of Data; the catch below logs that.
                    Stream.Write(APIToHID(message));
                }
                else
                {
                    byte[] data = new byte[0];
                    //Need to break this up into multiple packets to send
                    for (int i = 0; i < packetnum; i++)
                    {
                        // What the packet looks like
                        // 00 3F, HID_TRUNC_LONG, 61453, 116, block# uint, currentlen uint,  data[0], 110, 45, 1e, 0, 0, 0, 

                        // First create the full final packet
                        data = new byte[bufferLen_];
                        // First byte is the reportID_
                        data[0] = reportID_;
                        Message content = new Message(); // Use the Message class as a letter that contains the undefined packet that we are sending...
                        // The receiver reads this index back through SizeFromHeader and discards
                        // the partial message if the indices are not consecutive.
                        content.Initialize(Message.MultiPacket, (uint)i); // 0xF00D is combined with the packet index
                        Buffer.BlockCopy(content.Data(), 0, data, 1, (int)hdr);  // should have a length of hdr...  (6)
                        // Only the last packet is short. With len 106, packet 0 carries 57 bytes
                        // and packet 1 carries 49.
                        var curlen = (uint)((len - (uint)current_pos) < payload_len ? (len - current_pos) : payload_len); // Unless we are at the edge of our package, we have a payload length of 57
                        Buffer.BlockCopy(dt, current_pos, data, (int)(1 + hdr), (int)curlen); //copy the data in over... this leaves leftover trash from the original packages...
                        current_pos += (int)payload_len;  //iterate at the size of the package
                        Stream.Write(data); //send it out...
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Debug("DEVICE: USB send failed: " + e.Message);
            }
        }
        protected internal override bool Refresh()
        {
            Logger.Debug("USB Refresh thread called...");
            // Blocks on the enumeration. Every matching device is reopened by GetDevices; only the
            // stream for the device equal to Info is kept, and the rest are closed.
            var list = GetDevices().Result;
            foreach (var dev in list)
            {
                if (dev.Equals(Info))
                {
                    // The old stream is closed before the new handle replaces it.
                    Stream?.Close();
                    Device = dev.Aux1 as HidSharp.HidDevice;
                    Stream = dev.Aux2 as HidSharp.HidStream;
                }
                else
                {
                    (dev.Aux2 as HidSharp.HidStream)?.Close();
                }
            }
            return true;
        }
        /// <summary>
        /// Runs when each 64-byte report completes. MultiPacket fragments are collected until the
        /// inner message is complete. Any other non-zero type is trimmed to its declared size and
        /// delivered at once.
        /// </summary>
        private void ReadCallback(IAsyncResult ar)
        {
            try {
                if (Stream.EndRead(ar) > 0)
                {
                    Message response = HIDToAPI(buffer_);  // First turns data_ into a message
                    if (response.Type() != 0)
                    {
                        UInt16 type = response.Type();
                        int packetnum = (int)response.SizeFromHeader();  // for F00D packetnum is on the SizeFromHeader..
                        if (type == Message.MultiPacket)  // true is that this is a packet portion and there are more to come...
                        {
                            // Indices must run 0, 1, 2… in order; any gap drops what was collected
                            // so far.
                            if (packetnum != packetnum_ + 1)
                            {
                                multibuild_ = new byte[0];  // One of the packets was lost, start over
                            }
                            packetnum_ = packetnum;
                            // ------------------------------------
                            byte[] data = response.Data();
                            data = substr(data, Message.HeaderSize, data.Length - Message.HeaderSize);
                            multibuild_ = concat(multibuild_, data);
                            // The first fragment's payload starts with the inner message header,
                            // so respI reads the full message length from the collected bytes.
                            var respI = new Message(multibuild_);
                            uint verifylen = respI.SizeFromHeader();
                            // Delivered once the collected bytes reach header plus declared size.
                            // The fragments' zero padding past that point is cut off.
                            if (respI.SizeFromHeader() + Message.HeaderSize <= multibuild_.Length)
                            {
                                multibuild_ = substr(multibuild_, 0, (int)verifylen + Message.HeaderSize); // Trim the padding off the end of the packet (put back the header...)
                                respI = new Message(multibuild_);
                                // multibuild_ is not cleared here. The next message's fragment 0
                                // never equals the last index + 1, so it resets the buffer then.
                                DataReceivedHandler(this, new DataReceivedArgs(respI));
                            }
                        }
                        else
                        {
                            byte[] data = response.Data();
                            data = substr(data, 0, (int)response.SizeFromHeader() + Message.HeaderSize); // Trim the padding on the end
                            response = new Message(data);  // The conversion of byte -> message will get rid of any buffer stuff

                            DataReceivedHandler(this, new DataReceivedArgs(response));
                        }

                    }
                }
                else { return; }
            }
            catch { }
            // We don't need to call BeginRead again if the device has been closed.
            try
            { 
                // Reached after a processing exception too, so one bad report does not stop
                // reading. A read that returned 0 bytes exits above and ends the loop.
                if (Stream != null) { Stream.BeginRead(buffer_, 0, bufferLen_, ReadCallback, null); }
            }
            catch { }
        }
        /// <summary>
        /// Each matching HID device is sent a GetDeviceInfoMessage. It is kept only if its first
        /// 64-byte report is a GetDeviceInfoResponse, and kept devices carry their still-open
        /// stream in Aux2.
        /// </summary>
        public static async Task<List<DeviceInfo>> GetDevices()
        {
            var loader = new HidSharp.HidDeviceLoader();

            int[] pids = { usbGCQPID_, usbGCHPID_, usbPLMPID_, usbLCHPID_, usbGC5PID_ };
            var newDevices = new List<DeviceInfo>();
            // Find all the devices with our pid and vid
            foreach (var pid in pids)
            {
                var devices = loader.GetDevices(usbVID_, pid);

                foreach (var dev in devices)
                {
                    HidSharp.HidStream stream = null;
                    try
                    {
                        stream = dev.Open();
                        // Now send a GetDeviceInfoMessage to see if it responds properly
                        byte[] buffer = APIToHID(new GetDeviceInfoMessage());
                        await stream.WriteAsync(buffer, 0, buffer.Length);
                        byte[] response = new byte[bufferLen_];
                        // Reads one report only, so the info reply must fit in 63 bytes.
                        await stream.ReadAsync(response, 0, response.Length);
                        //  Convert response to message
                        Message receivedPacket = HIDToAPI(response);
                        ushort type = receivedPacket.Type();
                        if (type == new GetDeviceInfoResponse().Type())  // this means it is a GC2.
                        {
                            var info = new GetDeviceInfoResponse(receivedPacket.Data());
                            var devInfo = info.GetDevice();
                            devInfo.ConnectionType = ConnectType.USB;
                            devInfo.Aux1 = dev;
                            devInfo.Aux2 = stream;
                            // An equal DeviceInfo from another handle is skipped, and its stream
                            // is closed below.
                            if (!newDevices.Contains(devInfo))  // Make sure we don't add two of the same...
                            {
                                newDevices.Add(devInfo);
                                // Nulling stops the Close below from closing the stream now owned
                                // by devInfo.
                                stream = null; // kept open in devInfo.Aux2
                                Logger.Debug("Found USB Device: " + devInfo.Serial);
                            }
                        }
                    }
                    catch { }
                    // Closes the streams of failed probes, non-matching replies and duplicates.
                    stream?.Close();
                }
            }
            return newDevices;
        }
        /// <summary>
        /// Byte 0 is reportID_ and the message follows, with the rest zero. A 20-byte message
        /// leaves bytes 21 to 63 zero.
        /// </summary>
        static byte[] APIToHID(Message msg)
        {
            byte[] convert = new byte[bufferLen_];
            convert[0] = reportID_;
            if (msg.Data().Length > 63)
            {
                throw new Exception("Message to large to send on USB!");
            }
            Buffer.BlockCopy(msg.Data(), 0, convert, 1, msg.Data().Length);
            return convert;
        }
        static Message HIDToAPI(byte[] data)
        {
            // Drops the report ID. The 63-byte result keeps the trailing padding, which callers
            // trim using SizeFromHeader.
            byte[] conv = new byte[data.Length - 1];
            Buffer.BlockCopy(data, 1, conv, 0, data.Length - 1);
            return (new Message(conv));
        }
        #endregion
        #region Properties
        HidSharp.HidDevice Device
        {
            get { return Info.Aux1 as HidSharp.HidDevice ; }
            set { Info.Aux1 = value; }
        }
        HidSharp.HidStream Stream
        {
            get { return Info.Aux2 as HidSharp.HidStream; }
            set { Info.Aux2 = value; }
        }
        #endregion
    }
}
