/*
 * A flat snapshot of one device's identity, version strings and network addresses, filled by
 * WebStructureBuilder.BuildAllDeviceInfo. Any string may be null when its source record is
 * missing, and wifiChannel falls back to 0.
 */
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Structures;

namespace CloudProxyService.HdtWebStructures
{
    public class AllDeviceInfo
    {
        public string name { get; set; }
        public string serialNum { get; set; }
        public string model { get; set; }
        public string date { get; set; }
        public string hardware { get; set; }
        public string firmware { get; set; }
        public string fpga { get; set; }
        public string radio { get; set; }
        public string dsp { get; set; }
        public string ethernetIP { get; set; }
        public string wifiIP { get; set; }
        public byte wifiChannel { get; set; }
    }
}
