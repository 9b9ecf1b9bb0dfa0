/*
 * Defines the request and response messages that set device modes. Most requests carry one byte
 * through ByteRequestMessage, and most responses carry one ResponseCode byte read through
 * ResponseCodeResponse. The tracker start and stop requests have no payload, and putting mode uses
 * a 4-byte payload on both sides. Each response has a constructor for an empty message of its type
 * and one that wraps received bytes.
 */
using System;
using DeviceInterfaceLib.Constants;
using DeviceInterfaceLib.Structures;

namespace DeviceInterfaceLib.Messages
{
    /// <summary>
    /// A request whose payload is one byte.
    /// </summary>
    class ByteRequestMessage : Message
    {
        public ByteRequestMessage(MessageType type, byte value)
        {
            Initialize((ushort)type, 1);
            // Offset 6 is where every payload in these messages starts.
            data_[6] = value;
        }
    }

    /// <summary>
    /// A response whose payload is one ResponseCode byte.
    /// </summary>
    class ResponseCodeResponse : Message
    {
        public ResponseCodeResponse(MessageType type)
        {
            Initialize((ushort)type, 1);
        }

        public ResponseCodeResponse(byte[] bytes) : base(bytes) { }

        public ResponseCode ResponseCode
        {
            get
            {
                // Falls back to PARSING_ERROR when the message is too short to hold the code byte
                // or the byte isn't a defined ResponseCode, so callers always get a named value.
                if (data_.Length >= 7 && Enum.IsDefined(typeof(ResponseCode), (int)ToByte(6)))
                    return (ResponseCode)ToByte(6);
                return ResponseCode.PARSING_ERROR;
            }
        }
    }

    class StartTrackerMessage : Message
    {
        public StartTrackerMessage() { Initialize((ushort)MessageType.START_TRACKER_REQ, 0); }
    }

    class StopTrackerMessage : Message
    {
        public StopTrackerMessage() { Initialize((ushort)MessageType.STOP_TRACKER_REQ, 0); }
    }

    class SetHandednessMessage : ByteRequestMessage
    {
        public SetHandednessMessage(byte handedness) : base(MessageType.SET_HANDEDNESS_REQ, handedness) { }
    }

    class SetHandednessResponse : ResponseCodeResponse
    {
        public SetHandednessResponse() : base(MessageType.SET_HANDEDNESS_RSP) { }
        public SetHandednessResponse(byte[] bytes) : base(bytes) { }
    }

    class SetSleepModeMessage : ByteRequestMessage
    {
        /// <summary>
        /// Uses the named on and off constants instead of the 1 or 0 that Convert.ToByte gives the
        /// other boolean requests.
        /// </summary>
        public SetSleepModeMessage(bool enable)
            : base(MessageType.SET_SLEEP_MODE_REQ, enable ? MessageConstants.SLEEP_MODE_ON : MessageConstants.SLEEP_MODE_OFF) { }
    }

    class SetSleepModeResponse : ResponseCodeResponse
    {
        public SetSleepModeResponse() : base(MessageType.SET_SLEEP_MODE_RSP) { }
        public SetSleepModeResponse(byte[] bytes) : base(bytes) { }
    }

    class SetWidespinModeMessage : ByteRequestMessage
    {
        public SetWidespinModeMessage(bool enable) : base(MessageType.SET_WIDE_SPIN_MODE_REQ, Convert.ToByte(enable)) { }
    }

    class SetWidespinModeResponse : ResponseCodeResponse
    {
        public SetWidespinModeResponse() : base(MessageType.SET_WIDE_SPIN_MODE_RSP) { }
        public SetWidespinModeResponse(byte[] bytes) : base(bytes) { }
    }

    class SetKeyboardModeMessage : ByteRequestMessage
    {
        /// <summary>
        /// The byte is 1 when locked and 0 when unlocked.
        /// </summary>
        public SetKeyboardModeMessage(bool locked) : base(MessageType.SET_KEYBOARD_MODE_REQ, Convert.ToByte(locked)) { }
    }

    class SetKeyboardModeResponse : ResponseCodeResponse
    {
        public SetKeyboardModeResponse() : base(MessageType.SET_KEYBOARD_MODE_RSP) { }
        public SetKeyboardModeResponse(byte[] bytes) : base(bytes) { }
    }

    class SetWifiChannelMessage : ByteRequestMessage
    {
        public SetWifiChannelMessage(byte channel) : base(MessageType.SET_WIFI_CHANNEL_REQ, channel) { }
    }

    class SetWifiChannelResponse : ResponseCodeResponse
    {
        public SetWifiChannelResponse() : base(MessageType.SET_WIFI_CHANNEL_RSP) { }
        public SetWifiChannelResponse(byte[] bytes) : base(bytes) { }
    }

    class SetRadioModeMessage : ByteRequestMessage
    {
        public SetRadioModeMessage(bool enable) : base(MessageType.SET_RADIO_MODE_REQ, Convert.ToByte(enable)) { }
    }

    class SetRadioModeResponse : ResponseCodeResponse
    {
        public SetRadioModeResponse() : base(MessageType.SET_RADIO_MODE_RSP) { }
        public SetRadioModeResponse(byte[] bytes) : base(bytes) { }
    }

    class SetLogModeMessage : ByteRequestMessage
    {
        /// <summary>
        /// The cast keeps only the low byte of the mode value.
        /// </summary>
        public SetLogModeMessage(LogMode mode) : base(MessageType.SET_EVENT_LOG_MODE_REQ, (byte)mode) { }
    }

    class SetLogModeResponse : ResponseCodeResponse
    {
        public SetLogModeResponse() : base(MessageType.SET_EVENT_LOG_MODE_RSP) { }
        public SetLogModeResponse(byte[] bytes) : base(bytes) { }

        /// <summary>
        /// Any code other than OK, PARSING_ERROR included, counts as a failure.
        /// </summary>
        public bool IsSuccess() { return ResponseCode == ResponseCode.OK; }
    }

    class SetTrackModeMessage : Message
    {
        public SetTrackModeMessage() { Initialize((ushort)MessageType.SET_TRACK_MODE_REQ, 1); }

        /// <summary>
        /// Reads and writes the single payload byte directly, casting between the enum and its byte
        /// value.
        /// </summary>
        public TrackingMode TrackingMode
        {
            get { return (TrackingMode)data_[6]; }
            set { data_[6] = (byte)value; }
        }
    }

    class SetTrackModeResponse : ResponseCodeResponse
    {
        public SetTrackModeResponse() : base(MessageType.SET_TRACK_MODE_RSP) { }
        public SetTrackModeResponse(byte[] bytes) : base(bytes) { }

        public bool Success { get { return ResponseCode == ResponseCode.OK; } }
    }

    class SetPuttingModeMessage : Message
    {
        /// <summary>
        /// The payload is 4 bytes, but only the first carries the flag.
        /// </summary>
        public SetPuttingModeMessage() { Initialize((ushort)MessageType.SET_PUTT_MODE_REQ, 4); }

        public bool IsPuttingEnabled
        {
            // Only the value 1 reads as enabled; any other byte reads as disabled.
            get { return data_[6] == 0x1; }
            set { data_[6] = Convert.ToByte(value); }
        }
    }

    class SetPuttingModeResponse : Message
    {
        public SetPuttingModeResponse() { Initialize((ushort)MessageType.SET_PUTT_MODE_RSP, 4); }
        public SetPuttingModeResponse(byte[] bytes) : base(bytes) { }

        /// <summary>
        /// Reads the whole 4-byte payload as one unsigned value.
        /// </summary>
        public uint Result { get { return ToUInt32(6, false); } }
    }
}
