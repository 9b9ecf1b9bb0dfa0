/*
 * Builds the boot mode request with an empty payload and rejects it for Hawk devices during
 * compatibility validation.
 */
using System;
using DeviceInterfaceLib.Firmware;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    internal class GetBootModeMessage : Message
    {
        public GetBootModeMessage()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_BOOT_MODE_REQ, 0);
        }

        public GetBootModeMessage(byte[] bytes)
            : base(bytes)
        { }

        public override void ValidateCompatibility(DeviceInfo dev)
        {
            // With no device or no firmware information nothing is checked, not even the base
            // validation. Otherwise the base checks run first, and a Hawk device then gets
            // NotSupportedException.
            if (dev != null && dev.Firmware != null)
            {
                base.ValidateCompatibility(dev);

                if(dev.IsHawkDevice())
                {
                    throw new NotSupportedException("GetBootModeMessage not supported for the GCHawk");
                }

            }
        }
    }
}
