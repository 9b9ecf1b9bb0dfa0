/*
 * Reads the device's answer to the unlock request into a lock status.
 */
using DeviceInterfaceLib.Networking;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Response to devices to the DeviceHub unlock request.
    /// </summary>
    class DHUnlockResponse : Message
    {
        public DHUnlockResponse() : this((byte[])null)
        {
            Initialize((int)Constants.MessageType.DH_GCQ_UNLOCK_RSP, 0);
        }
        public DHUnlockResponse(byte[] bytes) : base(bytes) { }

        public DHLockStatus GetStatus()
        {
            // index past the header
            var status = new DHLockStatus();

            // Only a 12-byte message is parsed: 6 header bytes, two flag bytes that count as true
            // only when equal to 1, and a 4-byte float. Any other length returns the default
            // status.
            if (data_.Length == 12)
            {
                status.IsAppKeyValid = data_[6] == 1;
                status.IsLocaleValid = data_[7] == 1;
                status.DaysRemaining = ToFloat(8);
            }

            return status;
        }
    }
}
