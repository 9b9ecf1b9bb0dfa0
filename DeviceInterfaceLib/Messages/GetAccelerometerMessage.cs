using System;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    ///  This is an unsupported command for GCHawk/GCQuad/Falcon devices. A platform may
    ///  support this command with firmware specific to their platform.
    /// </summary>
    class GetAccelerometerMessage : Message
    {
        bool _useOffset;
        public GetAccelerometerMessage() : this((byte[])null)
        {
            Initialize((int)Constants.MessageType.GET_ACCELEROMETER_DATA_REQ, 1);
        }
        public GetAccelerometerMessage(byte[] bytes) : base(bytes) { }
        /// <summary>
        /// The setter writes the flag as 1 or 0 into the single payload byte after the header.
        /// </summary>
        public bool UseOffset { get => _useOffset; set { _useOffset = value; data_[Len_Header] = Convert.ToByte(_useOffset); } }

        /// <summary>
        /// Checks run only when the device and its firmware are known; otherwise nothing is
        /// checked. Hawk and Falcon devices throw NotSupportedException.
        /// </summary>
        public override void ValidateCompatibility(DeviceInfo dev)
        {
            if (dev != null && dev.Firmware != null)
            {
                base.ValidateCompatibility(dev);
                if (dev.IsHawkDevice()){throw new NotSupportedException("GetAccelerometerMessage not supported for the GCHawk");}
                if (dev.IsFalconDevice()) {throw new NotSupportedException("GetAccelerometerMessage not supported for the Falcon");}
            }
        }
    }
}
