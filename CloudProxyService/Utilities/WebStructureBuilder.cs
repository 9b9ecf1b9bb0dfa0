/*
 * Maps device library records into the web structures sent back to the service. Any argument may
 * be null; the fields that come from a null source stay null.
 */
using CloudProxyService.HdtWebStructures;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using System;

namespace CloudProxyService.Utilities
{
    public static class WebStructureBuilder
    {
        public static AllDeviceInfo BuildAllDeviceInfo(DeviceInfo dev, VersionData ver, WifiStatusData wifi)
        {
            // ethernetIP is filled from Aux1 only when the device is connected over Ethernet and
            // Aux1 holds a string; otherwise, including a null dev, it is "". A missing Wi-Fi
            // record gives channel 0.
            return new AllDeviceInfo()
            {
                name = dev?.Name,
                serialNum = dev?.Serial,
                model = dev?.Model,
                date = dev?.Date,
                hardware = dev?.Hardware,
                firmware = ver?.ToString(),
                fpga = ver?.FpgaVersion,
                radio = ver?.RadioVersion,
                dsp = ver?.DspVersion,
                ethernetIP = dev?.ConnectionType == DeviceInterfaceLib.Networking.ConnectType.Ethernet ? dev?.Aux1 as string : "",
                wifiIP = wifi?.ip_address,
                wifiChannel = wifi?.rf_channel ?? 0
            };
        }

        /// <summary>
        /// A null cmd yields Guid.Empty as cmdGuid; code defaults to OK, so error replies must pass
        /// it explicitly.
        /// </summary>
        public static Response BuildResponse(Command cmd, DeviceInfo device, object payload, ResponseCode code = ResponseCode.OK)
        {
            return new Response()
            {
                cmdGuid = cmd?.guid ?? Guid.Empty,
                deviceType = device?.Name,
                payload = payload,
                responseCode = code,
                serialNum = device?.Serial,
            };
        }
    }
}
