/*
 * Builds a one-byte request that turns auto shot save mode on or off, and refuses any device not
 * connected over TCP.
 */
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using System;

namespace DeviceInterfaceLib.Messages
{
    class SetAutoShotSaveMessage : Message
    {
        public SetAutoShotSaveMessage(bool mode)
            : this(null)
        {
            Initialize((ushort)MessageType.SET_AUTO_SHOT_SAVE_MODE_EVENT, 1);
            data_[6] = mode ? (byte)1 : (byte)0;
        }
        public SetAutoShotSaveMessage(byte[] bytes)
            : base(bytes)
        {
        }

        public override void ValidateCompatibility(DeviceInfo dev)
        {
            // Only the connection type is checked here, and a non-TCP device raises
            // NotSupportedException.
            if (!dev.IsTcpConnection())
            {
                throw new NotSupportedException("Auto Shot Saver only works over Network");
            }
        }
    }
}
