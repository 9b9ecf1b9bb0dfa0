using System;
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Docket/Leaderboard information sent to a GCQuad or GCHawk
    /// </summary>
    class DeviceDocketMessage : Message
    {
        public DeviceDocketMessage() : this((byte[])null)
        {
            // Default length
            Initialize((int)Constants.MessageType.DEVICE_DOCKET_EVENT, 1024);
        }
        public DeviceDocketMessage(byte[] bytes) : base(bytes) { }

        /// <summary>
        ///  Sets the docket this message is sending.
        /// </summary>
        /// <param name="docket">The docket to send.</param>
        public void SetDocket(byte[] docket)
        {
            // Initialize runs again with the docket's size, so the declared length matches the
            // bytes copied after the 6-byte header.
            Initialize((int)Constants.MessageType.DEVICE_DOCKET_EVENT, (uint)docket.Length);
            Buffer.BlockCopy(docket, 0, data_, 6, docket.Length);
        }
    }
}
