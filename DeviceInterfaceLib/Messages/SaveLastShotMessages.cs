using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;
using DeviceInterfaceLib.Firmware;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// Builds a request asking the device to keep its last shot, with one payload byte that picks
    /// club or ball. Over USB the request is checked against a per-family firmware version before
    /// use. The reply exposes both a success flag and a response code, read from the same 4-byte
    /// word.
    /// </summary>
    class SaveLastShotMessage : Message
    {
        public SaveLastShotMessage(byte shot_type) : this(null)
        {
            Initialize((ushort)MessageType.SAVE_LAST_SHOT_REQ, sizeof(byte));

            // Only SHOT_TYPE_CLUB sends 1; every other value, including unknown ones, sends 0.
            if (shot_type == MessageConstants.SHOT_TYPE_CLUB)
                data_[6] = 1;
            else
                data_[6] = 0;
        }

        public SaveLastShotMessage(byte[] bytes) : base(bytes)
        {
        }

        public override void ValidateCompatibility(DeviceInfo dev)
        {
            // No check when the device or its firmware is unknown, or when the connection is not
            // USB.
            if (dev != null && dev.Firmware != null)
            {
                base.ValidateCompatibility(dev);
                
                // can't save last shot over USB-HID
                if (dev.ConnectionType == Networking.ConnectType.USB)
                {
                    // Hawk devices use latestHawk and all other devices use latestQuad.
                    VersionData firstSupportedVersion = dev.IsHawkDevice() ? FirmwareVersion.latestHawk : FirmwareVersion.latestQuad;
                    string s = string.Format("{0} not supported over USB in FW Version {1}", 
                                                nameof(SaveLastShotMessage),
                                                dev.Firmware);
                    // Hands the firmware, that version and the text to
                    // FirmwareVersion.AssertUnsupported.
                    FirmwareVersion.AssertUnsupported(dev.Firmware, firstSupportedVersion, s);
                }
            }
        }
    }

    class SaveLastShotResponse : Message
    {
        public SaveLastShotResponse() : this(null)
        {
            Initialize((ushort)MessageType.SAVE_LAST_SHOT_RSP,
                        sizeof(uint));
        }

        public SaveLastShotResponse(byte[] bytes) : base(bytes)
        {
        }

        public bool IsSuccess
        {
            // Looks at the first byte only, so a word whose first byte is 1 counts as success
            // whatever its other bytes hold.
            get { return data_[6] == 1; }
        }

        public ResponseCode Status
        {
            // Casts the whole word without checking it against the enum, unlike the other
            // responses that fall back to PARSING_ERROR.
            get { return (ResponseCode)ToUInt32(6);}
        }

    }
}
