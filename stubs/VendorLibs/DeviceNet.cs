// STAND-IN for the vendor's DeviceNet MTP library (firmware upload over USB MTP), which cannot be had here.
// It finds no MTP device, so an upgrade over USB ends in an error, as it would with no device attached.
using System;
using System.Collections.Generic;

namespace DeviceNet.Data
{
    public class DeviceInfo
    {
        public string DateOfManufacture { get; set; }
        public string HWVersion { get; set; }
        public string ModelNumber { get; set; }
        public string ProductName { get; set; }
        public string SerialNumber { get; set; }
    }

    public class DeviceInfoEqualityComparer : IEqualityComparer<DeviceInfo>
    {
        public static readonly DeviceInfoEqualityComparer Default = new DeviceInfoEqualityComparer();

        public bool Equals(DeviceInfo x, DeviceInfo y)
        {
            return x?.SerialNumber == y?.SerialNumber && x?.ModelNumber == y?.ModelNumber;
        }

        public int GetHashCode(DeviceInfo obj)
        {
            return HashCode.Combine(obj.SerialNumber, obj.ModelNumber);
        }
    }

    public class DeviceConnectionInfo
    {
        public DeviceInfo DeviceInfo { get; set; }
        public string ConnectionInfo { get; set; }
    }
}

namespace DeviceNet.Devices
{
    using DeviceNet.Data;

    public class MtpDeviceFinder
    {
        public MtpDeviceFinder(string hardwareId)
        {
            HardwareId = hardwareId;
        }

        public string HardwareId { get; }

        public List<DeviceConnectionInfo> DeviceConnectionInfos { get; } = new List<DeviceConnectionInfo>();

        public void FindDevices()
        {
            DeviceConnectionInfos.Clear();
        }
    }

    public class MtpConnection
    {
        public string ConnectionInfo { get; set; }

        public void Connect()
        {
            throw new InvalidOperationException("No MTP device at " + ConnectionInfo);
        }

        public void SendFile(byte[] data, string targetName)
        {
            throw new InvalidOperationException("MTP device not connected");
        }

        public void Disconnect()
        {
        }
    }

    public class MtpDevice
    {
        public MtpConnection Mtp { get; } = new MtpConnection();
    }

    public static class DeviceFactory
    {
        public static MtpDevice CreateDevice(DeviceInfo info)
        {
            return new MtpDevice();
        }
    }
}
