/*
 * The reply to one command: the device's serial and type, the command's GUID, a result code and
 * any payload object.
 */
using DeviceInterfaceLib.Constants;
using System;

namespace CloudProxyService.HdtWebStructures
{
    public class Response
    {
        public string serialNum { get; set; }
        public string deviceType { get; set; }
        public Guid cmdGuid { get; set; }
        public ResponseCode responseCode { get; set; }
        public object payload { get; set; }
    }
}
