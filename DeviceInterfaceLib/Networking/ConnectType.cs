using System;

namespace DeviceInterfaceLib.Networking
{
    /// <summary>
    /// The type of connection to the device.
    /// </summary>
    public enum ConnectType : Byte
    {
        USB,
        Ethernet,
        Wifi,
        WifiDirect,
        Bluetooth,
        /// <summary>
        /// Equals the number of members above it (5); add connection types before it.
        /// </summary>
        NumConnectionTypes,
        ConnectionUndefined
    }
}
