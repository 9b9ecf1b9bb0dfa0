/*
 * Builds the handedness request with an empty payload and rejects it for Hawk devices during
 * compatibility validation.
 */
using System;
using DeviceInterfaceLib.Firmware;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    internal class GetHandednessMessage : Message
    {
        public GetHandednessMessage()
                : this(null)
        {
            Initialize((ushort)Constants.MessageType.GET_HANDEDNESS_REQ, 0);
        }

        public GetHandednessMessage(byte[] bytes)
            : base(bytes)
        {}

        public override void ValidateCompatibility(DeviceInfo dev)
        {
            // With no device or no firmware information nothing is checked, not even the base
            // validation. Otherwise the base checks run first, and a Hawk device then gets
            // NotSupportedException.
            if (dev != null && dev.Firmware != null)
            {
                base.ValidateCompatibility(dev);

                if (dev.IsHawkDevice())
                {
                    throw new NotSupportedException("GetHandednessMessage not supported for the GCHawk");
                }
            }
        }
    }
}
