/*
 * Builds the device list from USB discovery plus the TCP endpoints listed, comma-separated, in an
 * environment variable. A USB failure is logged and leaves only the TCP devices.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Networking
{
    /// <summary>
    /// Finds the devices on USB and on the TCP endpoints named by the HDT_DEVICE_HOSTS setting.
    /// </summary>
    public class DeviceManager
    {
        public static string AppKey_ = "";
        public const string DeviceHostsSetting = "HDT_DEVICE_HOSTS";

        private CancellationTokenSource cts_ = new CancellationTokenSource();

        public async Task<IList<DeviceInfo>> GetDevicesAsync()
        {
            var devices = new List<DeviceInfo>();
            try
            {
                devices.AddRange(await USBDevice.GetDevices());
            }
            catch (Exception e)
            {
                Logger.Debug("DEVICE: USB discovery failed: " + e.Message);
            }

            string hosts = Environment.GetEnvironmentVariable(DeviceHostsSetting) ?? "";
            // Empty entries and spaces are dropped: "a:1, ,b:2" gives a:1 and b:2. Endpoints are
            // queried one after another, each within the TCP timeout.
            foreach (string host in hosts.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                DeviceInfo info = await TCPDevice.QueryDevice(host, cts_.Token);
                // A failed query gives null and is skipped; duplicates are dropped by DeviceInfo
                // equality.
                if (info != null && !devices.Contains(info))
                {
                    devices.Add(info);
                }
            }
            return devices;
        }

        public void Shutdown()
        {
            // After this, every later TCP query fails at once, so only USB devices are found.
            cts_.Cancel();
        }
    }
}
