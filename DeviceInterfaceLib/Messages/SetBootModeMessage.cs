/*
 * Defines a boot mode request that carries one caller-supplied byte, and its response, whose
 * status byte is read back as a ResponseCode. The request's compatibility check is skipped
 * entirely when the device or its firmware is unknown.
 */
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using System;

namespace DeviceInterfaceLib.Messages
{
    class SetBootModeMessage : Message
    {
        public SetBootModeMessage(byte bootMode)
            : this(null)
        {
            Initialize((ushort)MessageType.SET_BOOT_MODE_REQ, 1);
            data_[6] = bootMode;
        }
        public SetBootModeMessage(byte[] bytes) : base(bytes)
        {
        }

        public override void ValidateCompatibility(DeviceInfo dev)
        {
            // With no device or no firmware, neither the base check nor the Hawk test runs, so the
            // message passes.
            if (dev != null && dev.Firmware != null)
            {
                base.ValidateCompatibility(dev);
                if (dev.IsHawkDevice())
                {
                    throw new NotSupportedException("SetBootModeMessage not supported for the GCHawk");
                }
            }
        }
    }
    class SetBootModeResponse : Message
    {
        public SetBootModeResponse()
            : this(null)
        {
            Initialize((ushort)MessageType.SET_BOOT_MODE_RSP, 1);
        }
        public SetBootModeResponse(byte[] bytes) : base(bytes)
        {
        }

        public ResponseCode ResponseCode
        {
            get
            {
                // A message shorter than seven bytes, or a byte that is not a defined ResponseCode
                // value, yields PARSING_ERROR instead of an undefined enum value.
                if ((data_.Length >= 7) && Enum.IsDefined(typeof(ResponseCode), (int)ToByte(6)))
                    return (ResponseCode)ToByte(6);
                else
                    return ResponseCode.PARSING_ERROR;
            }
        }
    }
}
